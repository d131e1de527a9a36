namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Service: which FPGA image the instrument has loaded, and the licence state of the features that need one.
	/// </summary>
	public interface IFpgaData
	{
		bool TimeDomainScanIsLicensedAndFpgaIsLoaded { get; }
		bool TimeDomainScanFpgaIsLoaded { get; }
		bool FpgaFastSweepIsLicensedAndFpgaIsLoaded { get; }
		FpgaLoadingChoices CurrentlyLoaded { get; }
		bool ShowFpgaConfigurationAtStartup { get; }
		bool FpgaLicenseConflictExists { get; }
		bool FpgaUpdateLaunched { get; }
	}
}
