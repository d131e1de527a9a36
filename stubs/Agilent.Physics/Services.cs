// Stands in for the host's physics and platform-database services: the contracts the library asks
// InstrumentServiceProvider for (IPhysicsRequestFactories, IPlatformDatabase) and their simulated implementations,
// which a program registers the way it registers its other services.
using System.Collections;
using Agilent.Physics;

namespace Agilent.SA.InstInterfaces
{
	public interface IPhysicsRequestFactories
	{
		object SAPhysicsRequestFactory { get; }
	}
}

namespace Agilent.SA.PlatformDatabase
{
	public interface IPlatformDatabase
	{
		object this[string key] { get; }
	}
}

namespace Agilent.Physics
{
	public class SimulatedPhysicsRequestFactories : Agilent.SA.InstInterfaces.IPhysicsRequestFactories
	{
		private readonly PhysicsRequestFactory _factory;

		public SimulatedPhysicsRequestFactories(PhysicsRequestFactory factory)
		{
			_factory = factory;
		}

		public object SAPhysicsRequestFactory
		{
			get { return _factory; }
		}
	}

	public class SimulatedPlatformDatabase : Agilent.SA.PlatformDatabase.IPlatformDatabase
	{
		public SimulatedPlatformDatabase(Hashtable platformDatabase)
		{
			Table = platformDatabase;
		}

		/// <summary>The platform database itself, as programs put it into the data dictionary ("PlatformDatabase").</summary>
		public Hashtable Table { get; private set; }

		public object this[string key]
		{
			get { return Table[key]; }
		}
	}
}
