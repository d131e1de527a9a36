using System;
using System.Collections;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Agilent.SA.xSA;
using Keysight.SA.Data;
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
                Assert.Equal(IFPathSelection.B10MMaxBw, data.SafeGetValue<IFPathSelection>("IFPathSelection"));
                // the simulated external digitizer is ready, and ActiveIFDatabase finds it available
                Assert.True(((IBooleanParameter)system["ExternalDifAvailable"]).Value);

                // the center frequency follows the input port, limited by the platform for each input
                var center = data.SafeGet<InputFreqSetParameter>("Center Frequency");
                center.Value = 100e9;
                Assert.Equal(InputFreqSetParameter.LookupPlatformMaxFrequency(SignalInput.RF, meas.ActiveIFDatabase), center.Value);
                data.PresetDataObjects(SaveRecallType.Measurement);
                Assert.Equal(center.DefaultValue, center.Value);
            }
        }
    }
}
