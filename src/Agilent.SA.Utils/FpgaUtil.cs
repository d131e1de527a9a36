
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.SA.View;
using Agilent.SA.SystemInternal;


namespace Agilent.SA.Utils
{
    /// <summary>
    /// Static front for the IFpgaData service. Each property looks the service up again on every
    /// read, so nothing is cached here and a service registered later is seen on the next access.
    /// </summary>
    public static class FpgaUtil
    {
        public static bool TimeDomainScanIsLicensedAndFpgaIsLoaded
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                // With no IFpgaData service registered, every boolean property reports false, so
                // callers treat the FPGA feature as absent instead of hitting a null reference.
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return false;

                return d.TimeDomainScanIsLicensedAndFpgaIsLoaded;
            }
        }
        public static bool TimeDomainScanFpgaIsLoaded
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return false;

                return d.TimeDomainScanFpgaIsLoaded;
            }
        }
        public static bool FpgaFastSweepIsLicensedAndFpgaIsLoaded
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return false;

                return d.FpgaFastSweepIsLicensedAndFpgaIsLoaded;
            }
        }

        public static FpgaLoadingChoices CurrentlyLoaded
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                // Without a service the baseline choice is reported as loaded, consistent with the
                // false answers of the other properties.
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return FpgaLoadingChoices.baseline;

                return d.CurrentlyLoaded;
            }
        }
        public static bool ShowFpgaConfigurationAtStartup
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return false;

                return d.ShowFpgaConfigurationAtStartup;
            }

        }

        public static bool FpgaLicenseConflictExists
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return false;

                return d.FpgaLicenseConflictExists;
            }
        }

        public static bool FpgaUpdateLaunched
        {
            get
            {
                IFpgaData d = InstrumentServiceProvider.GetService<IFpgaData>();
                if (d == null)//Fix for JIRA ID SAJ-758: NRE: Observed following NRE when it tried to change to zero-span in 89600/N9030A virtual Instrument
                    return false;

                return d.FpgaUpdateLaunched;
            }
        }



    }

}
