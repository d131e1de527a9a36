// Stands in for the physics library's VersionInformation request (Agilent.SAPhysics.VersionInformation): reports
// the simulated instrument's boards, each with its bus location and identification header.
using System;
using System.Collections;
using Agilent.Physics;

namespace Agilent.SAPhysics.VersionInformation
{
	public delegate void CompleteHandler(object sender, object args);

	public static class VersionInformationShim
	{
		public static CompleteHandler Create(CompleteHandler handler)
		{
			return (sender, args) => handler(sender, args);
		}
	}

	/// <summary>Where a board sits; boards on other buses carry no standard identification header.</summary>
	public class AssemblyLocation
	{
	}

	public class SerialBusLocation : AssemblyLocation
	{
	}

	public class PciBusLocation : AssemblyLocation
	{
	}

	public class UsbLocation : AssemblyLocation
	{
	}

	public class AssemblyIdentificationInformation
	{
		public AssemblyIdentificationInformation(string headerString)
		{
			HeaderString = headerString;
		}

		/// <summary>HW id, board rev, part number, serial number, material rev, OF rev, name; comma-separated.</summary>
		public string HeaderString { get; private set; }
	}

	public class HardwareAssembly
	{
		public HardwareAssembly(AssemblyLocation location, AssemblyIdentificationInformation identification)
		{
			LocationInformation = location;
			IdentificationInformation = identification;
		}

		public AssemblyLocation LocationInformation { get; private set; }
		public AssemblyIdentificationInformation IdentificationInformation { get; private set; }
	}

	public class CompleteEventArgs : PhysicsResultEventArgs
	{
		public CompleteEventArgs(PhysicsInformation[] resultInformation, ArrayList hardwareAssemblies)
			: base(resultInformation)
		{
			HardwareAssemblies = hardwareAssemblies;
		}

		public ArrayList HardwareAssemblies { get; private set; }
	}

	public class VersionInformationRequest : PhysicsRequest
	{
		public VersionInformationRequest(SimulatedInstrument instrument)
			: base(instrument)
		{
		}

		public event CompleteHandler Complete;

		protected override Action Execute()
		{
			var boards = new ArrayList();
			foreach (var board in Instrument.Boards)
			{
				AssemblyLocation location;
				switch (board.Key)
				{
					case "SerialBus": location = new SerialBusLocation(); break;
					case "PciBus": location = new PciBusLocation(); break;
					case "Usb": location = new UsbLocation(); break;
					default: location = new AssemblyLocation(); break;
				}
				boards.Add(new HardwareAssembly(location, new AssemblyIdentificationInformation(board.Value)));
			}
			var args = new CompleteEventArgs(null, boards);
			return () => { var handler = Complete; if (handler != null) handler(this, args); };
		}
	}
}
