using System;
using System.Collections;
using System.Collections.Generic;
using Agilent.Physics;
using Agilent.SA.InstInterfaces;
using Agilent.SA.PlatformDatabase;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>Tests that register the physics layer and system services run one at a time, alone.</summary>
    [CollectionDefinition("Physics layer", DisableParallelization = true)]
    public class PhysicsLayerCollection
    {
    }

    /// <summary>
    /// Registers, as the application does at start-up, the simulated instrument's physics factories and platform
    /// database, and a system data service holding the given system parameters; takes them away on Dispose.
    /// </summary>
    public sealed class PhysicsTestHost : IDisposable
    {
        private class SystemData : ISystemDataService
        {
            public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();
            /// <summary>
            /// An unknown name gives null, because TryGetValue leaves the value at its default.
            /// </summary>
            public object this[string name] { get { object value; Parameters.TryGetValue(name, out value); return value; } }
            public IDataDictionary DataDictionary { get; set; }
        }

        private readonly SystemData _systemData = new SystemData();

        public PhysicsTestHost(Hashtable platformDatabase = null)
        {
            Factory = new PhysicsRequestFactory();
            // With no table given, the simulated instrument's own platform database is used.
            PlatformDatabase = platformDatabase ?? Factory.Instrument.PlatformDatabase;
            // Each registration replaces a process-wide service, which is why the "Physics layer"
            // collection turns off parallel runs.
            InstrumentServiceProvider.AddService<IPhysicsRequestFactories>(new SimulatedPhysicsRequestFactories(Factory));
            InstrumentServiceProvider.AddService<IPlatformDatabase>(new SimulatedPlatformDatabase(PlatformDatabase));
            InstrumentServiceProvider.AddService<ISystemDataService>(_systemData);
        }

        public PhysicsRequestFactory Factory { get; private set; }
        public Hashtable PlatformDatabase { get; private set; }

        public object this[string name]
        {
            set { _systemData.Parameters[name] = value; }
        }

        public IDataDictionary DataDictionary
        {
            set { _systemData.DataDictionary = value; }
        }

        public void Dispose()
        {
            // Every service is set to null again so that later tests do not find this host's
            // factories, database or parameters.
            InstrumentServiceProvider.AddService<IPhysicsRequestFactories>(null);
            InstrumentServiceProvider.AddService<IPlatformDatabase>(null);
            InstrumentServiceProvider.AddService<ISystemDataService>(null);
        }
    }
}
