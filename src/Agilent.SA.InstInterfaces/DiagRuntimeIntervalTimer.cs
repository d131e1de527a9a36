using System;
using System.Diagnostics;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Times a code segment: the start is marked when it is constructed, and the elapsed time is
	/// recorded with the IDiagRuntimeData service when it is stopped or disposed.
	/// </summary>
	public class DiagRuntimeIntervalTimer : IDisposable
	{
		private readonly string m_codeSegmentName;
		private readonly DiagRuntimeCategory m_category;
		private readonly TraceLevel m_startLevel;
		private readonly string m_paramInfo;
		private readonly DateTime m_startTime;
		private readonly Stopwatch m_stopwatch;
		private readonly IDiagRuntimeData m_diagData;
		private bool m_stopped;

		public DiagRuntimeIntervalTimer(string codeSegmentName, DiagRuntimeCategory cat, TraceLevel startLevel, string paramInfo)
		{
			m_codeSegmentName = codeSegmentName ?? string.Empty;
			m_category = cat;
			m_startLevel = startLevel;
			m_paramInfo = paramInfo ?? string.Empty;
			m_startTime = DateTime.Now;
			m_stopwatch = Stopwatch.StartNew();

			IDiagRuntimeData diagData = InstrumentServiceProvider.GetService<IDiagRuntimeData>();
			if (cat != DiagRuntimeCategory.Undefined && diagData != null && diagData.DebugSwitch != null &&
				diagData.DebugSwitch.Level >= startLevel)
			{
				m_diagData = diagData;
				m_diagData.AddCodeMarker(cat, m_codeSegmentName, string.IsNullOrEmpty(m_paramInfo) ? "start" : "start, " + m_paramInfo);
			}
		}

		public DiagRuntimeIntervalTimer(string codeSegmentName, DiagRuntimeCategory cat, TraceLevel startLevel) :
			this(codeSegmentName, cat, startLevel, string.Empty)
		{
		}

		/// <summary>The time the segment started.</summary>
		public DateTime StartTime { get { return m_startTime; } }

		/// <summary>The name of the timed code segment.</summary>
		public string CodeSegmentName { get { return m_codeSegmentName; } }

		/// <summary>The parameter information given at construction.</summary>
		public string DefaultParamInfo { get { return m_paramInfo; } }

		/// <summary>Stops the timer and records the elapsed time.</summary>
		public void Stop()
		{
			Stop(null);
		}

		/// <summary>Stops the timer and records the elapsed time with the given completion information.</summary>
		public void Stop(string stopInfo)
		{
			if (m_stopped)
				return;
			m_stopped = true;
			m_stopwatch.Stop();

			if (m_diagData != null)
			{
				string message = m_codeSegmentName;
				if (!string.IsNullOrEmpty(m_paramInfo))
					message += ", " + m_paramInfo;
				if (!string.IsNullOrEmpty(stopInfo))
					message += ", " + stopInfo;
				m_diagData.AddElapsedMsIf(m_startLevel, m_category, message, m_stopwatch.Elapsed.TotalMilliseconds);
			}
			OnStopped();
		}

		/// <summary>Called once when the timer stops.</summary>
		protected virtual void OnStopped()
		{
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
