/*
 * Builds the trigger source set parameter with RefusingLicenseHandler as the license service,
 * resets static state before and after each test, and drives the parameter through SCPI.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.Types;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class TriggerSourceSetParameterTests : System.IDisposable
    {
        public TriggerSourceSetParameterTests()
        {
            // Forces LicenseUtil's static constructor to run now, before the license service is
            // replaced.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Agilent.SA.Utils.LicenseUtil).TypeHandle);
            InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
            StaticResetHandler.ResetAll();
        }

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<ILicenseHandler>(null);
            StaticResetHandler.ResetAll();
        }

        [Fact]
        public void TriggerSourceIsSetAndQueriedPerInputAndTheUnlicensedIqInputHasNoNode()
        {
            TriggerSourceSetParameter trigger = TriggerSourceSetParameter.CreateTriggerSourceSetParameter(":TRIGger[:SEQuence]", ":SOURce", new DataDictionary("Measurement"));
            using (ScpiHost scpi = new ScpiHost(trigger))
            {
                Assert.Equal(new[] { "RFB", "RFB" }, scpi.Run(":TRIG:SOUR?;:TRIG:RF:SOUR?"));
                // Long forms such as VIDEO are accepted, and queries answer in short form. The
                // form without an input names the RF input's setting.
                Assert.Equal(new[] { "VID", "EXT1" }, scpi.Run(":TRIGger:SEQuence:SOURce VIDEO;:TRIG:RF:SOUR?;:TRIG:RF:SOUR EXTERNAL1;:TRIG:SOUR?"));
                Assert.Equal(TriggerSource.External1, trigger.GetParameter(SignalInput.RF).Value);

                scpi.Run(":TRIG:IQ:SOUR IMM");
                // The I/Q input is unlicensed here, so its node is absent and the command is
                // reported as an undefined header.
                Assert.Equal(new[] { "-113,Undefined header;:TRIG:IQ:SOUR" }, scpi.Errors);
            }
        }
    }
}
