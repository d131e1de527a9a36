/*
 * Builds the measurement the way the application does, over services registered with
 * InstrumentServiceProvider, and checks its SCPI handling, parameters and IF path data. Built
 * registers a SystemDataService and an ActiveDatabase for the host's platform database, then
 * builds the "Signal Analyzer" measurement. Typed also registers a MessageService and returns the
 * SCPI tree of a ScpiInput over the measurement's data. The "InstrumentServices" collection keeps
 * these tests from running alongside others in it, and xUnit calls Dispose after each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SA.xSA;
using Agilent.Scpi.DynamicCommunication;
using Keysight.SA.Data;
using Xsa.InstConfiguration;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class ApplicationMeasurementTests : IDisposable
    {
        /// <summary>
        /// Only the message service registration is set back to null here.
        /// </summary>
        public void Dispose()
        {
            InstrumentServiceProvider.AddService<IMessageService>(null);
        }

        /// <summary>The measurement as the application builds it over its registered system data service.</summary>
        private static Measurement Built(PhysicsTestHost host, out SystemDataService system)
        {
            system = new SystemDataService(host.PlatformDatabase);
            InstrumentServiceProvider.AddService<ISystemDataService>(system);
            InstrumentServiceProvider.AddService<IActiveDatabase>(new ActiveDatabase(host.PlatformDatabase));
            return Measurement.Build("Signal Analyzer", system);
        }

        /// <summary>The measurement on the SCPI tree that the application types its standard input at.</summary>
        private static ScpiTree Typed(PhysicsTestHost host, out Measurement meas)
        {
            SystemDataService system;
            meas = Built(host, out system);
            // The same MessageService instance is registered and passed to ScpiInput.
            var messages = new MessageService();
            InstrumentServiceProvider.AddService<IMessageService>(messages);
            return new ScpiInput(messages, meas.DataDictionary).ScpiTree;
        }

        [Fact]
        public void EachTriggerSourceAnswersATextThatSelectsItAgain()
        {
            using (var host = new PhysicsTestHost())
            {
                Measurement meas;
                ScpiTree tree = Typed(host, out meas);
                // Trigger Source holds one parameter per input. GetParameter(SignalInput.RF) picks
                // the RF one, which :TRIG:SOUR sets and queries in this test.
                var rf = (IEnumParameter<TriggerSource>)meas.DataDictionary.SafeGet<TriggerSourceSetParameter>("Trigger Source").GetParameter(SignalInput.RF);
                var answers = new Dictionary<TriggerSource, string>();
                // The first loop records each member's query text. The second sends each text back
                // and checks that it selects that member again. The final error query confirms
                // that no command was refused.
                foreach (EnumMemberInfo member in rf.Members.Values)
                {
                    rf.Value = (TriggerSource)member.EnumValue;
                    answers[rf.Value] = tree.Execute(":TRIG:SOUR?")[0];
                }
                Assert.Equal("IMM", answers[TriggerSource.Immediate]);
                Assert.Equal("RFB", answers[TriggerSource.RFBurst]);
                foreach (KeyValuePair<TriggerSource, string> answer in answers)
                {
                    tree.Execute(":TRIG:SOUR " + answer.Value);
                    Assert.Equal(answer.Key, rf.Value);
                }
                Assert.Equal(new[] { "0,\"No error\"" }, tree.Execute(":SYST:ERR?"));
            }
        }

        [Fact]
        public void ANumberWithTheUnitOfAnotherQuantityIsRefusedAndLeavesTheValue()
        {
            using (var host = new PhysicsTestHost())
            {
                Measurement meas;
                ScpiTree tree = Typed(host, out meas);
                // Each ';'-separated command starts from the root because of its leading ':'. "3
                // dBm" for a frequency and "3 V" for a current are refused with -131, leaving 1
                // GHz and 2 mA, which read back as 1000000000 and 0.002.
                tree.Execute(":FREQ:CENT 1 GHz;:FREQ:CENT 3 dBm");
                tree.Execute(":ProbeCurrent 2 mA;:ProbeCurrent 3 V");
                List<string> answers = tree.Execute(":FREQ:CENT?;:ProbeCurrent?;:SYST:ERR?;:SYST:ERR?");
                Assert.Equal(new[] { "1000000000", "0.002" }, answers.GetRange(0, 2));
                Assert.StartsWith("-131,", answers[2]);
                Assert.StartsWith("-131,", answers[3]);
                // The list query and the list-array command each queue one -113, and the two error
                // queries read them in order.
                tree.Execute(":TraceData?");    // a list value has no SCPI form, alone or in an array
                tree.Execute(":CorrectionAmplitudes2 1,2");
                answers = tree.Execute(":SYST:ERR?;:SYST:ERR?");
                Assert.StartsWith("-113,", answers[0]);
                Assert.StartsWith("-113,", answers[1]);
            }
        }

        [Fact]
        public void TheApplicationsMeasurementHoldsItsParametersAndIFPathsOverTheSystemData()
        {
            using (var host = new PhysicsTestHost())
            {
                // as the application registers its system data service and builds its measurement
                SystemDataService system;
                Measurement meas = Built(host, out system);
                DataDictionary data = meas.DataDictionary;

                // Assert.Same requires the very same Hashtable object, not a copy.
                Assert.Same(host.PlatformDatabase, data.SafeGet<Hashtable>("PlatformDatabase"));
                Assert.Equal(IFPathSelection.B10MMaxBw, data.SafeGetValue<IFPathSelection>("IFPathSelection"));
                // the simulated external digitizer is ready, and ActiveIFDatabase finds it available
                Assert.True(((IBooleanParameter)system["ExternalDifAvailable"]).Value);

                // the center frequency follows the input port, limited by the platform for each input
                var center = data.SafeGet<InputFreqSetParameter>("Center Frequency");
                // 100 GHz is beyond the platform limit for RF, so the value is clipped to that
                // limit. The preset then restores the default.
                center.Value = 100e9;
                Assert.Equal(InputFreqSetParameter.LookupPlatformMaxFrequency(SignalInput.RF, meas.ActiveIFDatabase), center.Value);
                data.PresetDataObjects(SaveRecallType.Measurement);
                Assert.Equal(center.DefaultValue, center.Value);
            }
        }

        [Fact]
        public void TheSecondIFOfTheSelectedPathIsReadFromTheMeasurementsIFPaths()
        {
            using (var host = new PhysicsTestHost())
            {
                SystemDataService system;
                DataDictionary data = Built(host, out system).DataDictionary;

                data.SafeGet<IEnumParameter<IFPathSelection>>("IFPathSelection").Value = IFPathSelection.B40M;
                Assert.Equal("250 MHz", IoUtils.AuxIFOutSecondIFFreqText(data));    // the B40M path's IF, not the 322.5 MHz default
            }
        }

        [Fact]
        public void TheApplicationsServicesAnswerThePlatformCapabilityQueries()
        {
            // the services as the application registers them, taken away again afterwards
            var services = (Dictionary<Type, object>)typeof(InstrumentServiceProvider).GetField("m_services", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var before = new Dictionary<Type, object>(services);
            StaticResetHandler.ResetAll();
            try
            {
                // HostServices is given a default XsaConfiguration and null as its second
                // argument, and registers the application's services.
                new HostServices(new XsaConfiguration(), null).Register();

                Assert.True(IoUtils.ZeroSpanAvailable());
                Assert.True(IoUtils.PreselectorAvailable());
                Assert.True(IoUtils.IsImageProtectionAvailable);
            }
            finally
            {
                services.Clear();
                foreach (KeyValuePair<Type, object> service in before)
                    services.Add(service.Key, service.Value);
                StaticResetHandler.ResetAll();
            }
        }
    }
}
