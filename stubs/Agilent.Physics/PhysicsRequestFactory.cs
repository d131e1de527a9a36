// Stands in for the physics library's request factory (Agilent.Physics.PhysicsRequestFactory): builds the
// requests the library names, all working on one simulated instrument.
using System;

namespace Agilent.Physics
{
	public class PhysicsRequestFactory
	{
		public PhysicsRequestFactory()
			: this(new SimulatedInstrument())
		{
		}

		public PhysicsRequestFactory(SimulatedInstrument instrument)
		{
			Instrument = instrument;
		}

		public SimulatedInstrument Instrument { get; private set; }

		public PhysicsRequest ConstructRequest(string requestName)
		{
			switch (requestName)
			{
				case "IQPairs": return new Agilent.SAPhysics.IQPairs.IQPairsRequest(Instrument);
				case "ExternalAmpCorSetup": return new Agilent.SAPhysics.ExternalAmpCorSetup.ExternalAmpCorSetupRequest(Instrument);
				case "VersionInformation": return new Agilent.SAPhysics.VersionInformation.VersionInformationRequest(Instrument);
				case "AssemblyUpdate": return new Agilent.SAPhysics.AssemblyUpdate.AssemblyUpdateRequest(Instrument);
				case "MixerSetup": return new Agilent.SAPhysics.ExternalMixing.MixerSetupRequest(Instrument);
				default: throw new ArgumentException("Unknown physics request: " + requestName, "requestName");
			}
		}
	}
}
