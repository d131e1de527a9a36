namespace Agilent.SA.LogicalLicenseInterfaces
{
	/// <summary>
	/// A value of type T that a licence carries.
	/// </summary>
	public interface ILogicalLicenseProperty<T> : ILogicalLicenseProperty
	{
		T Value { get; }
	}
}
