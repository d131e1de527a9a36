using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Agilent.SA.xSA;
using Keysight.SA.Data;
using Xsa.InstConfiguration;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class ApplicationMeasurementTests
    {
        [Fact]
        public void TheApplicationsMeasurementHoldsItsParametersAndIFPathsOverTheSystemData()
        {
            using (var host = new PhysicsTestHost())
            {
                // as the application registers its system data service and builds its measurement
                var system = new SystemDataService(host.PlatformDatabase);
                InstrumentServiceProvider.AddService<ISystemDataService>(system);
                InstrumentServiceProvider.AddService<IActiveDatabase>(new ActiveDatabase(host.PlatformDatabase));
                Measurement meas = Measurement.Build("Signal Analyzer", system);
                DataDictionary data = meas.DataDictionary;

                Assert.Same(host.PlatformDatabase, data.SafeGet<Hashtable>("PlatformDatabase"));
                Assert.IsType<EnumParameter<SignalInput>>(data["Input Port"]);
                Assert.Equal(IFPathSelection.B10MMaxBw, data.SafeGetValue<IFPathSelection>("IFPathSelection"));
                // the simulated external digitizer is ready, and ActiveIFDatabase finds it available
                Assert.True(((IBooleanParameter)system["ExternalDifAvailable"]).Value);

                // the center frequency follows the input port, limited by the platform for each input
                var center = data.SafeGet<InputFreqSetParameter>("Center Frequency");
                center.Value = 100e9;
                Assert.Equal(InputFreqSetParameter.LookupPlatformMaxFrequency(SignalInput.RF, meas.ActiveIFDatabase), center.Value);
                data.PresetDataObjects(SaveRecallType.Measurement);
                Assert.Equal(center.DefaultValue, center.Value);
                Assert.Equal("Signal Analyzer", meas.ToString());
            }
        }

        [Fact]
        public void TheSecondIFOfTheSelectedPathIsReadFromTheMeasurementsIFPaths()
        {
            using (var host = new PhysicsTestHost())
            {
                var system = new SystemDataService(host.PlatformDatabase);
                InstrumentServiceProvider.AddService<ISystemDataService>(system);
                InstrumentServiceProvider.AddService<IActiveDatabase>(new ActiveDatabase(host.PlatformDatabase));
                DataDictionary data = Measurement.Build("Signal Analyzer", system).DataDictionary;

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
