// Stands in for the instrument application's FPGA data service (Agilent.SA.xSA.exe): which FPGA image
// the simulated instrument has loaded. It loads the baseline image, so the options that need an image
// of their own (time-domain scan, fast sweep) are not loaded.
using System;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.xSA
{
	public class FpgaData : IFpgaData
	{
		public FpgaLoadingChoices CurrentlyLoaded
		{
			get { return FpgaLoadingChoices.baseline; }
		}

		public bool TimeDomainScanFpgaIsLoaded
		{
			get { return CurrentlyLoaded != FpgaLoadingChoices.baseline; }
		}

		public bool TimeDomainScanIsLicensedAndFpgaIsLoaded
		{
			get { return false; }	// the licence server refuses every licence
		}

		public bool FpgaFastSweepIsLicensedAndFpgaIsLoaded
		{
			get { return false; }	// the licence server refuses every licence
		}

		public bool ShowFpgaConfigurationAtStartup
		{
			get { return false; }
		}

		public bool FpgaLicenseConflictExists
		{
			get { return false; }
		}

		public bool FpgaUpdateLaunched
		{
			get { return false; }
		}
	}
}
