namespace Agilent.SA.LogicalLicenseInterfaces
{
	/// <summary>
	/// What the licence server knows of a feature: whether it is licensed, and the value its licence carries.
	/// </summary>
	public interface ILogicalLicenseInfo
	{
		/// <summary>True when the feature is licensed and active.</summary>
		bool State { get; }

		/// <summary>The value the licence carries, or null.</summary>
		ILogicalLicenseProperty Property { get; }
	}
}
