/*
 * Checks that FpgaUtil's static properties pass through the values of the IFpgaData service
 * registered with InstrumentServiceProvider. When no service is registered, they fall back to
 * false and the baseline load. The second test relies on no service being registered, which the
 * first ensures by clearing it in finally. Both tests are in the "Physics layer" collection, so
 * they do not run in parallel with each other.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class FpgaUtilTests
    {
        private class FpgaData : IFpgaData
        {
            public bool TimeDomainScanIsLicensedAndFpgaIsLoaded { get; set; }
            public bool TimeDomainScanFpgaIsLoaded { get; set; }
            public bool FpgaFastSweepIsLicensedAndFpgaIsLoaded { get; set; }
            public FpgaLoadingChoices CurrentlyLoaded { get; set; }
            public bool ShowFpgaConfigurationAtStartup { get; set; }
            public bool FpgaLicenseConflictExists { get; set; }
            public bool FpgaUpdateLaunched { get; set; }
        }

        [Fact]
        public void FpgaStateIsReadFromTheFpgaService()
        {
            // TimeDomainScanIsLicensedAndFpgaIsLoaded stays false and CurrentlyLoaded is left
            // unset. This lets the asserts tell a passed-through value apart from a constant true,
            // and CurrentlyLoaded reads back as baseline.
            InstrumentServiceProvider.AddService<IFpgaData>(new FpgaData
            {
                TimeDomainScanFpgaIsLoaded = true,
                FpgaFastSweepIsLicensedAndFpgaIsLoaded = true,
                ShowFpgaConfigurationAtStartup = true,
                FpgaLicenseConflictExists = true,
                FpgaUpdateLaunched = true,
            });
            try
            {
                Assert.False(FpgaUtil.TimeDomainScanIsLicensedAndFpgaIsLoaded);
                Assert.True(FpgaUtil.TimeDomainScanFpgaIsLoaded);
                Assert.True(FpgaUtil.FpgaFastSweepIsLicensedAndFpgaIsLoaded);
                Assert.Equal(FpgaLoadingChoices.baseline, FpgaUtil.CurrentlyLoaded);
                Assert.True(FpgaUtil.ShowFpgaConfigurationAtStartup);
                Assert.True(FpgaUtil.FpgaLicenseConflictExists);
                Assert.True(FpgaUtil.FpgaUpdateLaunched);
            }
            finally
            {
                // Clearing the service returns FpgaUtil to its fallback values for later tests.
                InstrumentServiceProvider.AddService<IFpgaData>(null);
            }
        }

        [Fact]
        public void WithoutTheFpgaServiceNothingIsLoadedAndTheBaselineIsCurrent()
        {
            Assert.False(FpgaUtil.TimeDomainScanIsLicensedAndFpgaIsLoaded);
            Assert.False(FpgaUtil.TimeDomainScanFpgaIsLoaded);
            Assert.False(FpgaUtil.FpgaFastSweepIsLicensedAndFpgaIsLoaded);
            Assert.Equal(FpgaLoadingChoices.baseline, FpgaUtil.CurrentlyLoaded);
            Assert.False(FpgaUtil.ShowFpgaConfigurationAtStartup);
            Assert.False(FpgaUtil.FpgaLicenseConflictExists);
            Assert.False(FpgaUtil.FpgaUpdateLaunched);
        }
    }
}
