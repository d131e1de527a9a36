/*
 * Runs a preview of an IQ pairs request on the simulated instrument's physics layer and checks the
 * bandwidth, sample interval and capture length it reports.
 */
using Agilent.Physics;
using Agilent.SA.Utils;
using Agilent.SAPhysics.IQPairs;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class PreviewSettingsUtilTests
    {
        [Fact]
        public void AnIQPairsRequestPreviewsTheIFBandwidthAndSampleIntervalOfItsPath()
        {
            // The host registers the simulated physics services that GetRequest and
            // RunPreviewSettings look up, and removes them when the using block ends.
            using (new PhysicsTestHost())
            {
                var request = (IQPairsRequest)PreviewSettingsUtil.GetRequest(PreviewSettingsUtil.Requests.IQPairs);
                request.IFType = IFTypes.WBDIF;
                request.IFBW = 150e6;

                var result = (CompleteEventArgs)PreviewSettingsUtil.RunPreviewSettings(PreviewSettingsUtil.Requests.IQPairs, request);
                Assert.Empty(result.ResultInformation);
                Assert.Equal(150e6, result.ActualIFBW);
                // 1 / 200e6 is 5 ns; the comparison rounds to 15 decimal places.
                Assert.Equal(1 / 200e6, result.SampleInterval, 15);     // the ADC rate: no arbitrary resampling
                Assert.Equal(1073741824UL, result.ActualMaxCaptureSamples);
            }
        }
    }
}
