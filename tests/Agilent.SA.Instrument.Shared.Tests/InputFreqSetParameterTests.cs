/*
 * ScpiHost builds a SCPI tree from parameters and registers itself as the IMessageService,
 * recording each error as "code,text". InputFreqSetParameterTests sets up a licence handler and a
 * platform database, then sends centre frequency commands through ScpiHost and checks values,
 * clamping and the errors for inputs that have no nodes.
 */
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.Types;
using Agilent.Scpi.DynamicCommunication;
using Keysight.Ccl.Api;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// Builds a SCPI tree from parameters as the application does (CreateScpi on an extender, added to the factory's
    /// tree) and collects the errors that the tree posts.
    /// </summary>
    public sealed class ScpiHost : IMessageService, System.IDisposable
    {
        private readonly SAScpiFactory _factory = new SAScpiFactory();

        /// <summary>
        /// Each entry is the status code as an integer, a comma and the text, e.g. "-113,Undefined
        /// header;:FREQ:IQ:CENT".
        /// </summary>
        public readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Every parameter adds its nodes to one extender before the factory takes it, so all of
        /// them share one tree.
        /// </summary>
        public ScpiHost(params ISetParameter[] parameters)
        {
            ScpiExtender extender = new ScpiExtender();
            foreach (ISetParameter parameter in parameters)
                parameter.CreateScpi(extender);
            _factory.AddScpiExtender(extender);
            // This replaces any IMessageService already registered; Dispose sets it to null rather
            // than back to an earlier one.
            InstrumentServiceProvider.AddService<IMessageService>(this);
        }

        public string[] Run(string line)
        {
            return _factory.ScpiTree.Execute(line).ToArray();
        }

        public void PostErrorMsg(ScpiStatusNumber status, string message) { Errors.Add((int)status + "," + message); }
        /// <summary>
        /// The resource key is recorded instead of a formatted message; the enum-based overloads
        /// and advisories are dropped.
        /// </summary>
        public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, string key, params object[] args) { Errors.Add((int)status + "," + key); }
        public void PostErrorMsg(ScpiStatusNumber status, System.Enum id) { }
        public void PostErrorMsg(ScpiStatusNumber status, System.Resources.ResourceManager resourceManager, System.Enum id, params object[] args) { }
        public void PostAdvisoryMsg(string message) { }

        public void Dispose()
        {
            InstrumentServiceProvider.AddService<IMessageService>(null);
        }
    }

    [Collection("Physics layer")]
    public class InputFreqSetParameterTests : System.IDisposable
    {
        public InputFreqSetParameterTests()
        {
            // Forces LicenseUtil's static constructor to run now, before the handler is registered
            // and static state reset.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Agilent.SA.Utils.LicenseUtil).TypeHandle);
            InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
            StaticResetHandler.ResetAll();
        }

        /// <summary>
        /// Serves IActiveDatabase lookups straight from the platform database table; a missing key
        /// reads as null, as a Hashtable indexer gives.
        /// </summary>
        private class ActiveDatabase : IActiveDatabase
        {
            public System.Collections.Hashtable Table;
            public object this[string key] { get { return Table[key]; } }
        }

        /// <summary>The measurement's data, holding the platform database, as the system data service gives it.</summary>
        public static DataDictionary Measurement(PhysicsTestHost physics)
        {
            DataDictionary measurement = new DataDictionary("Measurement");
            measurement.Add("PlatformDatabase", physics.PlatformDatabase);
            // The host's data dictionary and the active database service both get the same
            // platform table, so every lookup sees the same values.
            physics.DataDictionary = measurement;
            InstrumentServiceProvider.AddService<IActiveDatabase>(new ActiveDatabase { Table = physics.PlatformDatabase });
            return measurement;
        }

        public void Dispose()
        {
            // Undoes the registrations made by the constructor and by Measurement, then resets
            // static state for the next test.
            InstrumentServiceProvider.AddService<ILicenseHandler>(null);
            InstrumentServiceProvider.AddService<IActiveDatabase>(null);
            StaticResetHandler.ResetAll();
        }

        [Fact]
        public void CenterFrequencyIsSetAndQueriedPerInputAndClampedToThePlatformLimits()
        {
            using (PhysicsTestHost physics = new PhysicsTestHost())
            {
                Measurement(physics);
                InputFreqSetParameter center = InputFreqSetParameter.CreateInputFreqSetParameter("[:SENSe]:FREQuency", ":CENTer", physics.PlatformDatabase, "Center");
                using (ScpiHost scpi = new ScpiHost(center))
                {
                    Assert.Equal(new[] { "1000000000" }, scpi.Run(":FREQ:CENT 1 GHz;CENT?"));
                    // The value set through the RF node is also what the plain node answers, so
                    // both queries give 2.5 MHz.
                    Assert.Equal(new[] { "2500000", "2500000" }, scpi.Run(":SENSe:FREQuency:RF:CENTer 2.5 MHz;:FREQ:RF:CENT?;:FREQ:CENT?"));
                    // -1 GHz is below the RF limit and is clamped to -79.999995 MHz instead of
                    // being refused.
                    scpi.Run(":FREQ:RF:CENT -1 GHz");
                    Assert.Equal(-79.999995e6, center.GetParameter(SignalInput.RF).Value);
                    // 30 GHz is clamped to the 27 GHz upper limit taken from the platform
                    // database.
                    Assert.Equal(new[] { "27000000000" }, scpi.Run(":FREQ:CENT 30 GHz;CENT?"));

                    // the licence stand-in refuses baseband IQ and external mixing: their sub-nodes are not there
                    scpi.Run(":FREQ:IQ:CENT 1 MHz");
                    scpi.Run(":FREQ:EMIXer:CENT?");
                    Assert.Equal(new[] { "-113,Undefined header;:FREQ:IQ:CENT", "-113,Undefined header;:FREQ:EMIXer:CENT?" }, scpi.Errors);
                }
            }
        }
    }
}
