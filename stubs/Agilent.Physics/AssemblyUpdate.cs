// Stands in for the physics library's AssemblyUpdate request (Agilent.SAPhysics.AssemblyUpdate): queries the
// simulated instrument's FPGA assemblies.
using System;
using System.Linq;
using Agilent.Physics;

namespace Agilent.SAPhysics.AssemblyUpdate
{
	public delegate void CompleteHandler(object sender, object args);

	public static class AssemblyUpdateShim
	{
		public static CompleteHandler Create(CompleteHandler handler)
		{
			return (sender, args) => handler(sender, args);
		}
	}

	public enum CommandEnum
	{
		QueryAssemblies,
	}

	public class TargetAssembly
	{
		public TargetAssembly(string targetSpecifier, string targetRevision, string targetDescription, string targetHardwareIdRev)
		{
			TargetSpecifier = targetSpecifier;
			TargetRevision = targetRevision;
			TargetDescription = targetDescription;
			TargetHardwareIdRev = targetHardwareIdRev;
		}

		public string TargetSpecifier { get; private set; }
		public string TargetRevision { get; private set; }
		public string TargetDescription { get; private set; }
		public string TargetHardwareIdRev { get; private set; }
	}

	public class CompleteEventArgs : PhysicsResultEventArgs
	{
		public CompleteEventArgs(PhysicsInformation[] resultInformation, CommandEnum commandExecuted, TargetAssembly[] targetAssemblies)
			: base(resultInformation)
		{
			CommandExecuted = commandExecuted;
			TargetAssemblies = targetAssemblies;
		}

		public CommandEnum CommandExecuted { get; private set; }
		public TargetAssembly[] TargetAssemblies { get; private set; }
	}

	public class AssemblyUpdateRequest : PhysicsRequest
	{
		public AssemblyUpdateRequest(SimulatedInstrument instrument)
			: base(instrument)
		{
		}

		public event CompleteHandler Complete;

		public CommandEnum Command { get; set; }

		protected override Action Execute()
		{
			TargetAssembly[] fpgas = Instrument.Fpgas.Select(f => new TargetAssembly(f[0], f[1], f[2], f[3])).ToArray();
			var args = new CompleteEventArgs(null, Command, fpgas);
			return () => { var handler = Complete; if (handler != null) handler(this, args); };
		}
	}
}
