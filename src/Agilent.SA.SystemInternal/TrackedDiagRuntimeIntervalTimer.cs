using System;
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using System.Diagnostics;
using Agilent.SA.Utils;
using System.Text;

namespace Agilent.SA.SystemInternal
{
	/// <summary>
	/// A derivative of the DiagRuntimeIntervalTimer which allows tracking pending intervals.
	/// </summary>
	/// <remarks>
	/// This class derives from the DiagRuntimeIntervalTimer which allows tracking of intervals while 
	/// they are pending, as well as when they are complete (and their durations have become known).
	/// <para/>
	/// The typical use case is an expert level diag facility which dumps the list of pending intervals for analysis
	/// of what operations have taken an excessive amount of time, in particular are hung and were unable to complete in
	/// a timely fashion. For example, marker tracking code that consists of a for loop which can run forever if
	/// passed bad input data.
	/// </remarks>
	public class TrackedDiagRuntimeIntervalTimer : DiagRuntimeIntervalTimer, IComparable<TrackedDiagRuntimeIntervalTimer>
	{
		//
		// Implementation note: this class derived from the original DiagRuntimeIntervalTimer<br/>
        // in order to keep it independent from InstManager and independent from the SA code<br/>
        // base.<br/>
        //
		
		#region Constructor methods
		/// <summary>
		/// Constructs a new instance of the <see cref="Agilent.SA.SystemInternal.TrackedDiagRuntimeIntervalTimer"/> class.
		/// Emits automatic code marker at construction time.
		/// </summary>
		/// <param name="codeSegmentName">
		/// Identifier for code segment being bracked by the timer. Typically placed at the head of the current function.
		/// </param>
		/// <param name="cat">Category of fragment.</param>
		/// <param name="startLevel">
		/// Specifies the minimum trace switch level at which the timer should start. Ignored if cat is set to Undefined.
		/// </param>
		/// <param name="paramInfo">Info on the current parameters. OK to skip if category is Undefined.</param>
		/// <remarks>
		/// Upon construction a start time is established. Upon disposal an end-time is derived, and an interval
		/// is computed. In between times the interval timer can be seen by things like the expert diag mode.
		/// </remarks>
		public TrackedDiagRuntimeIntervalTimer(string codeSegmentName, DiagRuntimeCategory cat, TraceLevel startLevel, string paramInfo) :
			
				base (codeSegmentName, cat, startLevel, paramInfo)
		{
			// Insert under the lock because the sorted dictionary is shared by every thread that
			// creates a timer. The key is complete at this point: the base constructor has set the
			// start time, name and param info, and the field initializer for m_creationOrder ran
			// even earlier.
			lock(m_pendingIntervals)
			{
				m_pendingIntervals.Add(this, this);
			}
		}
		
		/// <summary>
		/// Constructs a new instance of the <see cref="Agilent.SA.SystemInternal.TrackedDiagRuntimeIntervalTimer"/> class.
		/// Emits automatic code marker at construction time.
		/// </summary>
		/// <param name="codeSegmentName">
		/// Identifier for code segment being bracked by the timer. Typically placed at the head of the current function.
		/// </param>
		/// <param name="cat">Category of fragment. </param>
		/// <param name="startLevel">
		/// Specifies the minimum trace switch level at which the timer should start. Ignored if cat is set to Undefined.
		/// </param>
		/// <remarks>
		/// Upon construction a start time is established. Upon disposal an end-time is derived, and an interval
		/// is computed. In between times the interval timer can be seen by things like the expert diag mode.
		/// </remarks>
		public TrackedDiagRuntimeIntervalTimer(string codeSegmentName, DiagRuntimeCategory cat, TraceLevel startLevel) :
			this(codeSegmentName, cat, startLevel, string.Empty)
		{
			
		}

		/// <summary>
		/// Constructs a new instance of the <see cref="Agilent.SA.SystemInternal.TrackedDiagRuntimeIntervalTimer"/> class.
		/// Emits automatic code marker at construction time.
		/// </summary>
		/// <param name="codeSegmentName">
		/// Identifier for code segment being bracked by the timer. Typically placed at the head of the current function.
		/// </param>
		/// <param name="cat">Category of fragment.</param>
		/// <remarks>
		/// Upon construction a start time is established. Upon disposal an end-time is derived, and an interval
		/// is computed. In between times the interval timer can be seen by things like the expert diag mode.
		/// </remarks>
		public TrackedDiagRuntimeIntervalTimer(string codeSegmentName, DiagRuntimeCategory cat) :
			this(codeSegmentName, cat, TraceLevel.Info, string.Empty)
		{
			
		}
		#endregion // Constructor methods
		
		/// <summary>
		/// Called when the associated timer/interval is completed (stopped). Removes it from the list
		/// of pending intervals.
		/// </summary>
		protected override void OnStopped()
		{
			// Removal finds the entry through CompareTo, so the start time, name and param info
			// must not change while the timer is pending, or the entry can no longer be found. A
			// timer already taken out by Remove is skipped here.
			lock(m_pendingIntervals)
			{
				if (m_pendingIntervals.ContainsKey(this))
				{
					m_pendingIntervals.Remove(this);
				}
			}
		}
		
		/// <summary>
		/// Called during final exit processing.
		/// </summary>
		public static void OnExiting()
		{
			// Nothing is logged when every interval has completed or been removed.
			if (TrackedDiagRuntimeIntervalTimer.m_pendingIntervals.Count == 0)
			{
				return;
			}

			string list = TrackedDiagRuntimeIntervalTimer.GeneratePendingIntervalList("The following code segments were expected to complete before exiting but have not:");
			
			MessageLogger.Instance.PublishData(list, System.Diagnostics.EventLogEntryType.Warning);
		}
		
		/// <summary>
		/// Generates a list of pending intervals.
		/// </summary>
		/// <param name="caption">Caption to place above list of codes gements.</param>
		/// <returns>A string containing a list of pending intervals.</returns>
		public static string GeneratePendingIntervalList(string caption)
		{
			StringBuilder sb = new StringBuilder();
			
			lock (m_pendingIntervals)
			{
				if (!string.IsNullOrEmpty(caption))
				{
					// A caption that is exactly NewLine yields one blank line; AppendLine(caption)
					// would add a second line break after it.
					if (caption == System.Environment.NewLine)
					{
						// some callers just want a blank line
						sb.AppendLine();
					}
					else
					{
						sb.AppendLine(caption);
					}

				}

				// Values come out in CompareTo order, so the oldest pending segment is listed
				// first.
				foreach (TrackedDiagRuntimeIntervalTimer tt in m_pendingIntervals.Values)
				{
					// Each line reads like "09:15:02.250, SegmentName, params"; the params part is
					// left out when empty.
					sb.Append(tt.StartTime.ToString("HH:mm:ss.fff"));
					sb.Append(", ");

					sb.Append(tt.CodeSegmentName);
					
					if (!string.IsNullOrEmpty(tt.DefaultParamInfo))
					{
						sb.Append(", ");
						sb.Append(tt.DefaultParamInfo);
					}
					sb.AppendLine();
				}
				
			}
			
			return sb.ToString();
		}
		
		/// <summary>
		/// Removes the given interval timer from the list of ones being tracked.
		/// </summary>
		/// <param name="timer">The timer to be removed. If it doesn't derive from the tracked diag runtime interval timer it will be ignored.</param>
		/// <remarks>
		/// Allows the removal of interval timers from lack of completin.
		/// In particular, intervals for background threads can be added but, since they are normally
		/// never completed they can just be cleared here.
		/// </remarks>
		public static void Remove(DiagRuntimeIntervalTimer timer)
		{
			// Only tracked timers were ever added, so any other timer has nothing to remove.
			if (timer is TrackedDiagRuntimeIntervalTimer == false)
			{
				return;
			}
			
			lock (m_pendingIntervals)
			{
				if (m_pendingIntervals.ContainsKey(timer as TrackedDiagRuntimeIntervalTimer))
				{
					m_pendingIntervals.Remove(timer as TrackedDiagRuntimeIntervalTimer);
				}
			}
		}
		
		/// <summary>
		/// Compares tis instance to the given instance and reports if it is less than (-1), equal to (0),
		/// or greater than (+1).
		/// </summary>
		/// <param name="other">
		/// The instance to compare to this one.
		/// </param>
		/// <returns>
		/// A value of -1 if the instance is less than the given instance.
		/// A value of 0 if the instance is equal to the given instance.
		/// A value of +1 if the instance is greater than the given instance.
		/// </returns>
		/// <remarks>
		/// Compares the start times, then code segment name, the parameter info, and then
		/// the order in which this instance and the other were created to see which is less than,
		/// equal to, or greater than the other instance.
		/// </remarks>
		public int CompareTo(TrackedDiagRuntimeIntervalTimer other)
		{
			// Ordering is start time, then name, then param info, then creation order. A null
			// CodeSegmentName on this instance throws when the start times are equal.
			int trial = StartTime.CompareTo(other.StartTime);
			if (trial != 0)
			{
				return trial;
			}
			
			trial = CodeSegmentName.CompareTo(other.CodeSegmentName);
			if (trial != 0)
			{
				return trial;
			}
			
			// Null and empty param info count as equal, and both sort before any non-empty text.
			// When both are empty, trial is still 0 from the name comparison.
			if (!string.IsNullOrEmpty(DefaultParamInfo) &&
				!string.IsNullOrEmpty(other.DefaultParamInfo))
			{
				trial = DefaultParamInfo.CompareTo(other.DefaultParamInfo);
			}
			else if (string.IsNullOrEmpty(DefaultParamInfo) &&
				!string.IsNullOrEmpty(other.DefaultParamInfo))
			{
				trial = -1;
			}
			else if (!string.IsNullOrEmpty(DefaultParamInfo) &&
				string.IsNullOrEmpty(other.DefaultParamInfo))
			{
				trial = +1;
			}
			if (trial != 0)
			{
				return trial;
			}
			
			// Creation order is unique per instance, so no two timers ever compare equal. Without
			// it, two timers with the same start time, name and params would make Add throw.
			return m_creationOrder.CompareTo(other.m_creationOrder);
		}
		
		/// <summary>
		/// List of pending intervals.
		/// </summary>
		private static SortedDictionary<TrackedDiagRuntimeIntervalTimer, TrackedDiagRuntimeIntervalTimer> m_pendingIntervals = 
		                                  new SortedDictionary<TrackedDiagRuntimeIntervalTimer, TrackedDiagRuntimeIntervalTimer>();

		/// <summary>
		/// Number of instances created, and the place of this one among them.
		/// </summary>
		private static long m_instancesCreated;
		/// <summary>
		/// Interlocked because instances are created on several threads. This is a field
		/// initializer, so it runs before the base constructor and the value is set before the
		/// instance is inserted.
		/// </summary>
		private readonly long m_creationOrder = System.Threading.Interlocked.Increment(ref m_instancesCreated);
	}
}
