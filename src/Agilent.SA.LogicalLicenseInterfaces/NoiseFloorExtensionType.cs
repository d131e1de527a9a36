namespace Agilent.SA.LogicalLicenseInterfaces
{
	/// <summary>
	/// The level of noise floor extension the licence property grants; higher values include the lower ones.
	/// </summary>
	public enum NoiseFloorExtensionType
	{
		/// <summary>Noise floor extension with calibration data.</summary>
		NoiseFloorExtensionWithCalibration = 1
	}
}
