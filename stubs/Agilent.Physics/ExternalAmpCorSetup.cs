// Stands in for the physics library's ExternalAmpCorSetup request (Agilent.SAPhysics.ExternalAmpCorSetup): loads,
// updates and removes amplitude-correction tables in the simulated instrument and reports every loaded table's
// description (its first letter "T" when the correction is on, "F" when off).
using System;
using System.Collections;
using System.Collections.Generic;
using Agilent.Physics;

namespace Agilent.SAPhysics.ExternalAmpCorSetup
{
	public delegate void CompleteEventHandler(object sender, object args);

	public static class EventShim
	{
		public static CompleteEventHandler Create(CompleteEventHandler handler)
		{
			return (sender, args) => handler(sender, args);
		}
	}

	public class CompleteEventArgs : PhysicsResultEventArgs
	{
		public CompleteEventArgs(PhysicsInformation[] resultInformation, Hashtable ampCorInfos)
			: base(resultInformation)
		{
			AmpCorInfos = ampCorInfos;
		}

		/// <summary>ID of each loaded correction → its description.</summary>
		public Hashtable AmpCorInfos { get; private set; }
	}

	public class ExternalAmpCorSetupRequest : PhysicsRequest
	{
		public ExternalAmpCorSetupRequest(SimulatedInstrument instrument)
			: base(instrument)
		{
		}

		public event CompleteEventHandler Complete;

		public ExtAmpCorRequestMode RequestMode { get; set; }
		public string ID { get; set; }
		public string Description { get; set; }
		public Guid GUID { get; set; }
		public double[] Frequency { get; set; }
		public double[] Amplitude { get; set; }

		protected override Action Execute()
		{
			var errors = new List<PhysicsInformation>();
			Dictionary<string, SimulatedInstrument.AmpCorTable> store = Instrument.AmpCors;
			Hashtable infos = new Hashtable();
			lock (store)
			{
				SimulatedInstrument.AmpCorTable table;
				bool known = ID != null && store.TryGetValue(ID, out table);
				switch (RequestMode)
				{
					case ExtAmpCorRequestMode.LoadPhysicsLibrary:
						if (!ValidData(errors))
							break;
						store[ID] = new SimulatedInstrument.AmpCorTable { Description = Description, Guid = GUID, Frequency = Frequency, Amplitude = Amplitude };
						break;
					case ExtAmpCorRequestMode.UpdateDataOnly:
						if (!known)
							errors.Add(UnknownId());
						else if (ValidData(errors))
						{
							store[ID].Frequency = Frequency;
							store[ID].Amplitude = Amplitude;
						}
						break;
					case ExtAmpCorRequestMode.UpdateDescOnly:
						if (!known)
							errors.Add(UnknownId());
						else
							store[ID].Description = Description;
						break;
					case ExtAmpCorRequestMode.RemoveAmpCorSetup:
						if (!known)
							errors.Add(UnknownId());
						else
							store.Remove(ID);
						break;
				}
				foreach (KeyValuePair<string, SimulatedInstrument.AmpCorTable> entry in store)
					infos[entry.Key] = entry.Value.Description ?? "F";
			}

			var args = new CompleteEventArgs(errors.ToArray(), infos);
			return () => { var handler = Complete; if (handler != null) handler(this, args); };
		}

		private bool ValidData(List<PhysicsInformation> errors)
		{
			if (Frequency == null || Amplitude == null || Frequency.Length == 0 || Frequency.Length != Amplitude.Length)
			{
				errors.Add(new PhysicsInformation(31, InformationType.Error, "ExternalAmpCorSetup", "Invalid correction data", ID));
				return false;
			}
			return true;
		}

		private PhysicsInformation UnknownId()
		{
			return new PhysicsInformation(30, InformationType.Error, "ExternalAmpCorSetup", "Correction ID not loaded", ID);
		}
	}
}
