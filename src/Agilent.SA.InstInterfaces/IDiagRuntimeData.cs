using System.Diagnostics;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// The application's runtime diagnostic record: code markers and elapsed times, and the recent
	/// entries that go with an event log report.
	/// </summary>
	public interface IDiagRuntimeData
	{
		/// <summary>The switch that sets how much is recorded.</summary>
		TraceSwitch DebugSwitch { get; }

		/// <summary>Records a code marker.</summary>
		void AddCodeMarker(DiagRuntimeCategory category, string title, string message);

		/// <summary>Records a code marker when the condition holds.</summary>
		void AddCodeMarkerIf(bool condition, DiagRuntimeCategory category, string message);

		/// <summary>Records an elapsed time when the debug switch is at the given level or above.</summary>
		void AddElapsedMsIf(TraceLevel level, DiagRuntimeCategory category, string message, double elapsedMs);

		/// <summary>The recent entries, as text for the event log.</summary>
		string GetRecentEntriesForEventLog();
	}
}
