/*
 * Checks the tracked interval timer, which keeps a shared list of intervals still running. The
 * list can be printed under a header, and stopping or removing a timer takes it out. Each timer
 * reports its start and elapsed time to the diagnostics service when one is registered. Exiting
 * while timers are still pending writes a warning to the event log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    internal class RecordingDiagData : IDiagRuntimeData
    {
        public readonly List<string> Entries = new List<string>();
        /// <summary>
        /// The switch is fixed at Info, so AddElapsedMsIf records Error, Warning and Info levels
        /// but not Verbose.
        /// </summary>
        public TraceSwitch DebugSwitch { get; } = new TraceSwitch("TestDiag", "test", "Info");
        public void AddCodeMarker(DiagRuntimeCategory category, string title, string message) { Entries.Add(category + " " + title + ": " + message); }
        public void AddCodeMarkerIf(bool condition, DiagRuntimeCategory category, string message) { if (condition) Entries.Add(category + " " + message); }
        /// <summary>
        /// The elapsed milliseconds are left out of the entry, so the expected text does not depend
        /// on timing.
        /// </summary>
        public void AddElapsedMsIf(TraceLevel level, DiagRuntimeCategory category, string message, double elapsedMs) { if (DebugSwitch.Level >= level) Entries.Add(category + " " + message + " took ms"); }
        public string GetRecentEntriesForEventLog() { return string.Join(Environment.NewLine, Entries); }
    }

    [Collection("Event log")]
    public class TrackedDiagRuntimeIntervalTimerTests
    {
        [Fact]
        public void PendingIntervalsAreListedUntilTheyStop()
        {
            var sweep = new TrackedDiagRuntimeIntervalTimer("Sweep", DiagRuntimeCategory.Timing, TraceLevel.Info, "span=1 GHz");
            var marker = new TrackedDiagRuntimeIntervalTimer("Marker peak search", DiagRuntimeCategory.MainThread);

            string list = TrackedDiagRuntimeIntervalTimer.GeneratePendingIntervalList("Pending:");
            string[] lines = list.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Pending:", lines[0]);
            // Each pending line is the start time in HH:mm:ss.fff, the title and the detail text,
            // joined by commas.
            Assert.Contains(lines, l => l == sweep.StartTime.ToString("HH:mm:ss.fff") + ", Sweep, span=1 GHz");
            Assert.Contains(lines, l => l.EndsWith(", Marker peak search"));

            sweep.Stop();
            TrackedDiagRuntimeIntervalTimer.Remove(marker);
            // The argument is only the header line, so a bare new line adds no text that could
            // match the titles checked below.
            string after = TrackedDiagRuntimeIntervalTimer.GeneratePendingIntervalList(Environment.NewLine);
            Assert.DoesNotContain("Sweep", after);
            Assert.DoesNotContain("Marker peak search", after);
        }

        [Fact]
        public void IntervalsAreRecordedWithTheDiagnosticsService()
        {
            var diag = new RecordingDiagData();
            InstrumentServiceProvider.AddService<IDiagRuntimeData>(diag);
            try
            {
                using (var timer = new TrackedDiagRuntimeIntervalTimer("Recall", DiagRuntimeCategory.RnR, TraceLevel.Info, "state.state"))
                {
                }
                new TrackedDiagRuntimeIntervalTimer("Verbose only", DiagRuntimeCategory.RnR, TraceLevel.Verbose).Stop();
                new TrackedDiagRuntimeIntervalTimer("Uncategorized", DiagRuntimeCategory.Undefined).Stop();
            }
            finally
            {
                InstrumentServiceProvider.AddService<IDiagRuntimeData>(null);
            }

            // Only the Recall timer leaves entries: a start marker and an elapsed line. The
            // expectations show nothing for the Verbose timer or the Undefined category.
            Assert.Equal(new[] { "RnR Recall: start, state.state", "RnR Recall, state.state took ms" }, diag.Entries);
        }

        [Fact]
        public void ExitingWithPendingIntervalsLogsThem()
        {
            using (var log = new LocalEventLog())
            {
                var hung = new TrackedDiagRuntimeIntervalTimer("Trace update", DiagRuntimeCategory.Timing);
                TrackedDiagRuntimeIntervalTimer.OnExiting();
                // Stopping after OnExiting takes the timer off the shared list, so it does not
                // show up as pending in later tests.
                hung.Stop();

                EventLogEntry entry = log.Entries.Last();
                Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
                Assert.StartsWith("The following code segments were expected to complete before exiting but have not:", entry.Message);
                Assert.Contains(", Trace update", entry.Message);
            }
        }
    }
}
