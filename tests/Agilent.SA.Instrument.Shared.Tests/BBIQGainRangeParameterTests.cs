/*
 * Checks that the BBIQ gain range can be set and queried over SCPI as a voltage or as a power in
 * dBm, each setting updating the other reading and the enum value. The physics test host supplies
 * the input port and 50 ohm reference impedance parameters. Static reset runs before and after, so
 * no parameter state carries over between tests.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class BBIQGainRangeParameterTests
    {
        [Fact]
        public void GainRangeSetAsVoltsOrDBmChangesTheOtherViews()
        {
            using (PhysicsTestHost host = new PhysicsTestHost())
            {
                StaticResetHandler.ResetAll();
                host["Input Port"] = new EnumParameter<SignalInput>(true);
                host["RF Input Port"] = new EnumParameter<RfInputPort>(true);
                host["BBIQ SignalInput"] = new EnumParameter<BbiqSignalInput>(true);
                ImpedanceParameter impedance = new ImpedanceParameter();
                impedance.Value = 50.0;
                host["BBIQ RefImpedance"] = impedance;
                BBIQGainRangeParameter range = new BBIQGainRangeParameter(true, "IRange");
                using (ScpiHost scpi = new ScpiHost(range))
                {
                    // The default range reads as 1 V and as 10 dBm.
                    Assert.Equal(new[] { "1", "10" }, scpi.Run(":VOLT:IQ:I:RANG?;:POW:IQ:I:RANG?"));
                    // Setting 0.25 V reads back as -2 dBm and selects G0_25.
                    Assert.Equal(new[] { "0.25", "-2" }, scpi.Run(":VOLT:IQ:RANG 0.25 V;:VOLT:IQ:I:RANG?;:POW:IQ:RANG?"));
                    Assert.Equal(BbiqGainRange.G0_25, range.Value);
                    // Setting -10 dBm as the upper power limit gives 0.125 V and selects
                    // Minus18dB.
                    Assert.Equal(new[] { "0.125" }, scpi.Run(":SENS:POW:IQ:I:RANG:UPP -10 dBm;:VOLT:IQ:RANG?"));
                    Assert.Equal(BbiqGainRange.Minus18dB, range.Value);
                    Assert.Empty(scpi.Errors);
                }
                StaticResetHandler.ResetAll();
            }
        }
    }
}
