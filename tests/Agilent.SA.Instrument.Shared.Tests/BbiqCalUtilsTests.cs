using Agilent.SA.Instrument.Shared.Utils;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class BbiqCalUtilsTests
    {
        /// <summary>
        /// Shorthand for a BooleanParameter holding the given value.
        /// </summary>
        private static BooleanParameter Bool(bool value)
        {
            return new BooleanParameter { Value = value };
        }

        [Fact]
        public void ProbeQueriesReadTheSystemProbeParametersOfTheirChannel()
        {
            using (var host = new PhysicsTestHost())
            {
                // With offset false but offset supported true, IsActiveProbe returns true for I;
                // in the next test both are false on Q and it returns false.
                host["BBIQ Probe Offset I"] = Bool(false);
                host["BBIQ Probe Offset I Supported"] = Bool(true);
                // This model string counts as special for I; the model set in the Q test does not.
                host["BBIQ Probe Model I"] = new StringParameter { Value = "1153A" };
                var config = new EnumParameter<BbiqInputConfig>(true);
                // A differential input config is what makes IsDifferentialProbe true here;
                // single-ended in the next test gives false.
                config.Value = BbiqInputConfig.Differential;
                host["BBIQ InputConfig I"] = config;

                Assert.True(BbiqCalUtils.IsActiveProbe(BbiqProbeCalType.IProbe));
                Assert.True(BbiqCalUtils.IsSpecialProbeModel(BbiqProbeCalType.IProbe));
                Assert.True(BbiqCalUtils.IsDifferentialProbe(BbiqProbeCalType.IProbe));

                // the Q channel has no probe parameters
                Assert.False(BbiqCalUtils.IsActiveProbe(BbiqProbeCalType.QProbe));
                Assert.False(BbiqCalUtils.IsSpecialProbeModel(BbiqProbeCalType.QProbe));
                Assert.False(BbiqCalUtils.IsDifferentialProbe(BbiqProbeCalType.QProbe));
            }
        }

        [Fact]
        public void AnOtherProbeIsNeitherActiveNorSpecialNorDifferential()
        {
            using (var host = new PhysicsTestHost())
            {
                host["BBIQ Probe Offset Q"] = Bool(false);
                host["BBIQ Probe Offset Q Supported"] = Bool(false);
                host["BBIQ Probe Model Q"] = new StringParameter { Value = "N2750A" };
                var config = new EnumParameter<BbiqInputConfig>(true);
                config.Value = BbiqInputConfig.SingleEnded;
                host["BBIQ InputConfig Q"] = config;

                Assert.False(BbiqCalUtils.IsActiveProbe(BbiqProbeCalType.QProbe));
                Assert.False(BbiqCalUtils.IsSpecialProbeModel(BbiqProbeCalType.QProbe));
                Assert.False(BbiqCalUtils.IsDifferentialProbe(BbiqProbeCalType.QProbe));
            }
        }
    }
}
