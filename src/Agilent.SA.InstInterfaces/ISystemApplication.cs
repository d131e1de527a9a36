using System.Collections;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The instrument application: its identity and software.
	/// </summary>
	public interface ISystemApplication
	{
		/// <summary>Model name, e.g. "N9030B".</summary>
		string ModelName { get; }

		/// <summary>Model description, e.g. "PXA Signal Analyzer".</summary>
		string ModelDescription { get; }

		/// <summary>Product number.</summary>
		string Model { get; }

		/// <summary>True when the instrument has a serial number to report.</summary>
		bool UsesSerialNumber { get; }

		string SerialNumber { get; }

		/// <summary>Instrument software revision.</summary>
		string FirmwareLevel { get; }

		string RevisionDate { get; }

		/// <summary>Display name of the process configuration the application runs in.</summary>
		string ProcessConfigDisplayName { get; }

		/// <summary>The associated software assemblies: name to version.</summary>
		SortedList GetSoftware();
	}
}
