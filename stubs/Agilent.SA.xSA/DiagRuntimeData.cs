// Stands in for the instrument application's runtime diagnostics service (Agilent.SA.xSA.exe): keeps
// the recent code markers and timings for the event log entries that MessageLogger writes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.xSA
{
	public class DiagRuntimeData : IDiagRuntimeData
	{
		/// <summary>How many recent entries are kept.</summary>
		public const int RecentEntries = 50;

		private readonly TraceSwitch _debugSwitch = new TraceSwitch("DiagRuntimeData", "Runtime diagnostics of the instrument application", "1");
		private readonly Queue<string> _entries = new Queue<string>();

		public TraceSwitch DebugSwitch
		{
			get { return _debugSwitch; }
		}

		public void AddCodeMarker(DiagRuntimeCategory category, string title, string message)
		{
			Add(string.Format("{0}: {1}: {2}", category, title, message));
		}

		public void AddCodeMarkerIf(bool condition, DiagRuntimeCategory category, string message)
		{
			if (condition)
				Add(string.Format("{0}: {1}", category, message));
		}

		public void AddElapsedMsIf(TraceLevel level, DiagRuntimeCategory category, string message, double elapsedMs)
		{
			if (_debugSwitch.Level >= level)
				Add(string.Format("{0}: {1} ({2:0.000} ms)", category, message, elapsedMs));
		}

		public string GetRecentEntriesForEventLog()
		{
			StringBuilder sb = new StringBuilder();
			lock (_entries)
			{
				foreach (string entry in _entries)
					sb.AppendLine(entry);
			}
			return sb.ToString();
		}

		private void Add(string entry)
		{
			lock (_entries)
			{
				_entries.Enqueue(DateTime.Now.ToString("HH:mm:ss.fff ") + entry);
				while (_entries.Count > RecentEntries)
					_entries.Dequeue();
			}
		}
	}
}
