/*
 * Checks the two lists kept by PhysicsErrorFilter. Errors not to report start with 6, 11 and 26
 * and grow through AddNoReportPhysicsError. Errors to ignore totally hold 10 and 24 only when the
 * registry's simulate value is 1, and grow through AddTotallyIgnorePhysicsError.
 */
using Agilent.SA.SystemInternal;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Instrument registry")]
    public class PhysicsErrorFilterTests
    {
        [Fact]
        public void ErrorsNotToReportAreTheKnownOnesAndTheAddedOnes()
        {
            var filter = new PhysicsErrorFilter();
            Assert.True(filter.IsErrorNotToReport(6));
            Assert.True(filter.IsErrorNotToReport(11));
            Assert.True(filter.IsErrorNotToReport(26));
            Assert.False(filter.IsErrorNotToReport(99));

            filter.AddNoReportPhysicsError(99);
            // Adding the same number twice is accepted and leaves it in the list.
            filter.AddNoReportPhysicsError(99);
            Assert.True(filter.IsErrorNotToReport(99));
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        [InlineData(null, false)]
        public void CalibrationErrorsAreIgnoredOnlyWhenTheInstrumentIsSimulated(object simulate, bool ignored)
        {
            using (var registry = new InstrumentRegistry())
            {
                // The value is written before the filter is made, and both 0 and a missing value
                // count as not simulated.
                registry.Set(InstrumentRegistry.Product + "InstSimulate", "Simulate", simulate);
                var filter = new PhysicsErrorFilter();
                Assert.Equal(ignored, filter.IsErrorToTotallyIgnore(10));
                Assert.Equal(ignored, filter.IsErrorToTotallyIgnore(24));
                Assert.False(filter.IsErrorToTotallyIgnore(6));

                filter.AddTotallyIgnorePhysicsError(6);
                Assert.True(filter.IsErrorToTotallyIgnore(6));
            }
        }
    }
}
