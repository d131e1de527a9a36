// Stands in for the instrument hardware and its physics library (Agilent.Physics): the request base, result
// arguments, error information and the IF types; requests run against the simulated instrument.
using System;
using System.Threading.Tasks;

namespace Agilent.Physics
{
	public enum InformationType
	{
		Information,
		Warning,
		Error,
	}

	public enum IFTypes
	{
		B10M,
		B25M,
		B40M,
		NBDIF,
		EDIF,
		WBDIF,
		AUXWB,
		EXTERNAL,
	}

	public enum ExtAmpCorRequestMode
	{
		LoadPhysicsLibrary = 0,
		UpdateDataOnly = 1,
		UpdateDescOnly = 2,
		GetAmpCorIDStateDesc = 3,
		RemoveAmpCorSetup = 4,
	}

	/// <summary>One error, warning or information reported by a request.</summary>
	public class PhysicsInformation
	{
		public PhysicsInformation(int number, InformationType severity, string type, string text, string optionalText)
		{
			Number = number;
			Severity = severity;
			Type = type;
			Text = text;
			OptionalText = optionalText;
		}

		public int Number { get; private set; }
		public InformationType Severity { get; private set; }
		public string Type { get; private set; }
		public string Text { get; private set; }
		public string OptionalText { get; private set; }

		public override string ToString()
		{
			return string.Format("{0} ({1}, {2}): {3}", Text, Number, Severity, OptionalText);
		}
	}

	public class PhysicsResultEventArgs : EventArgs
	{
		public PhysicsResultEventArgs(PhysicsInformation[] resultInformation)
		{
			ResultInformation = resultInformation ?? new PhysicsInformation[0];
		}

		public PhysicsInformation[] ResultInformation { get; private set; }
	}

	/// <summary>
	/// A request to the physics layer. Process() takes the request's settings as they are now and completes
	/// later on the instrument's request thread, in the order the requests were processed.
	/// </summary>
	public abstract class PhysicsRequest
	{
		protected PhysicsRequest(SimulatedInstrument instrument)
		{
			Instrument = instrument;
		}

		protected SimulatedInstrument Instrument { get; private set; }

		public void Process()
		{
			Action complete = Execute();
			Instrument.Post(complete);
		}

		/// <summary>Computes the result from the current settings; returns the action that raises the completion.</summary>
		protected abstract Action Execute();
	}
}
