namespace Agilent.SA.LogicalLicenseInterfaces
{
	/// <summary>
	/// A licence property that is a set of flags: tells whether a flag value is licensed.
	/// </summary>
	public interface ILicenseState<T> : ILogicalLicenseProperty<T>
	{
		bool IsLicensed(T value);
	}
}
