/*
 * Tests diagnostics helpers and a few collection and binding utilities. A duration performance
 * counter is registered in a category that is unique to the process, started and stopped around a
 * sleep, and read back. Trace switches are looked up, changed and listed by name, and
 * assert/warning entries are combined, formatted, sorted and built from exceptions. An observable
 * list, an enum support table and an event binding manager are also exercised. Switch registration
 * and DurationCounter.CreationFailed are static, so the switch asserts assume no other test
 * registers switches with these names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class DurationCounterTests
    {
        [Fact]
        public void StartStopTimesEachInstanceInTheRegisteredCategory()
        {
            // Mono keeps the category in this process's shared memory, which goes with the process
            string category = "Agilent SA Duration Tests " + Process.GetCurrentProcess().Id;
            var counters = new CounterCreationDataCollection();
            // The counter adds its creation data to counters when it is constructed, so the
            // category can only be created from that collection afterwards. The name combines the
            // number argument and the name, which gives "2 : Sweep".
            using (var counter = new DurationCounter(counters, PerformanceCounterType.NumberOfItems64, category, 2, "Sweep", "sweep time"))
            {
                Assert.Equal("2 : Sweep", counters[0].CounterName);
                PerformanceCounterCategory.Create(category, "tests", PerformanceCounterCategoryType.MultiInstance, counters);
                // Each call is bracketed by two time stamps. The measured interval must therefore
                // be at least the gap from after start to before stop, and at most the gap from
                // before start to after stop. The 30 ms sleep puts the lower bound near 30000
                // microseconds.
                long beforeStart = Stopwatch.GetTimestamp();
                counter.StartInstanceCounter("meas");
                long afterStart = Stopwatch.GetTimestamp();
                System.Threading.Thread.Sleep(30);
                long beforeStop = Stopwatch.GetTimestamp();
                counter.StopInstanceCounter("meas");
                long afterStop = Stopwatch.GetTimestamp();
                // The reader is opened read-only on the "meas" instance. It uses the full counter
                // name, including its number prefix.
                using (var reader = new PerformanceCounter(category, "2 : Sweep", "meas", true))
                {
                    // the microseconds from start to stop lie between the calls' inner and outer time stamps
                    Assert.InRange(reader.RawValue, Microseconds(beforeStop - afterStart), Microseconds(afterStop - beforeStart));
                }
                // The static flag stays false because the category and the counter were both
                // created without error.
                Assert.False(DurationCounter.CreationFailed);
            }
        }

        /// <summary>
        /// Scales Stopwatch ticks by the timer frequency. For example, at 10000000 ticks per
        /// second, 300000 ticks give 1000000.0 * 300000 / 10000000 = 30000 microseconds. The cast
        /// drops any fraction.
        /// </summary>
        private static long Microseconds(long ticks)
        {
            return (long)(1000000.0 * ticks / Stopwatch.Frequency);
        }
    }

    public class DiagTraceSwitchTests
    {
        [Fact]
        public void SwitchesAreListedAndSetByName()
        {
            // The level string "3" is TraceLevel.Info. The second switch is given no level and
            // appears as Off in the list.
            using (var sw = new DiagTraceSwitch("TestSwitchA", "first test switch", "3"))
            using (var other = new DiagTraceSwitch("TestSwitchLongerName", "second"))
            {
                Assert.Equal(TraceLevel.Info, DiagTraceSwitch.GetTraceLevel("TestSwitchA"));
                DiagTraceSwitch.SetTraceLevel("TestSwitchA", TraceLevel.Verbose);
                Assert.Equal(TraceLevel.Verbose, sw.Level);
                // An unregistered name reads as Off rather than raising an error.
                Assert.Equal(TraceLevel.Off, DiagTraceSwitch.GetTraceLevel("NoSuchSwitch"));

                // Each line starts with the quoted name and ends with the quoted description.
                // Equal positions of "Verbose" and "Off" for a short name and a long name show
                // that the level column starts at the same place on every line.
                List<string> list = DiagTraceSwitch.RegisteredList;
                string a = list.Single(l => l.StartsWith("\"TestSwitchA\""));
                string b = list.Single(l => l.StartsWith("\"TestSwitchLongerName\""));
                Assert.EndsWith("\"first test switch\"", a);
                Assert.Equal(a.IndexOf("Verbose"), b.IndexOf("Off"));
            }
            // Disposing the switches at the end of the using block removes them from the
            // registered list.
            Assert.DoesNotContain(DiagTraceSwitch.RegisteredList, l => l.Contains("TestSwitchA"));
        }
    }

    public class AssertWarningEntryTests
    {
        [Fact]
        public void IdenticalEntriesCombineIntoOneWithCountAndSpan()
        {
            // Only the first line of a multi-line message becomes ShortMessage. The sleep gives
            // the second entry a later time stamp, so the combined entry shows a time span joined
            // by " - ".
            var first = new AssertWarningEntry("Physics", "Sweep failed\nat step 3");
            System.Threading.Thread.Sleep(20);
            var second = new AssertWarningEntry("Physics", "Sweep failed\nat step 3");
            // Combine adds the other entry's count to this one and takes over its latest time
            // stamp.
            first.Combine(second);
            Assert.Equal(2, first.Count);
            Assert.Equal(second.LatestTimeStamp, first.LatestTimeStamp);
            Assert.Equal("Sweep failed", first.ShortMessage);
            Assert.Contains(" - ", first.FormattedTimeStamp);
            Assert.StartsWith("Physics, 2, ", first.ToString());
            string expanded = first.ToExpandedString();
            Assert.StartsWith("Time: ", expanded);
            Assert.Contains("Count: 2", expanded);
            Assert.Contains("Stack Trace:", expanded);
        }

        [Fact]
        public void ExceptionsCarryTypeMessageAndInnerException()
        {
            Exception ex;
            // The exception is thrown and caught so that it carries a stack trace; an exception
            // that was never thrown has a null StackTrace.
            try { throw new InvalidOperationException("outer", new ArgumentException("inner")); }
            catch (Exception e) { ex = e; }
            var entry = new AssertWarningEntry("Meas", "context", ex);
            Assert.Contains("InvalidOperationException.Message: outer", entry.Message);
            Assert.Equal("ArgumentException: inner", entry.InnerMessage);
            Assert.Equal(ex.StackTrace, entry.StackTrace);
            Assert.Contains("Inner Exception Message:", entry.ToExpandedString());
            // An entry with an exception gets a different content key from one with the same
            // category and message but no exception.
            Assert.NotEqual(entry.GenerateContentKey(), new AssertWarningEntry("Meas", "context").GenerateContentKey());
        }

        [Fact]
        public void EntriesSortByCategoryThenTime()
        {
            var b = new AssertWarningEntry("B", "x");
            var a = new AssertWarningEntry("A", "y");
            var list = new List<AssertWarningEntry> { b, a };
            // Sorting goes by category first, so "A" comes first even though it was created after
            // "B".
            list.Sort();
            Assert.Same(a, list[0]);
            // An entry compares above a plain string equal to its category and below a later
            // category name. Any argument that is neither an entry nor a string gives -1.
            Assert.True(a.CompareTo("A") > 0);
            Assert.True(a.CompareTo("B") < 0);
            Assert.Equal(-1, a.CompareTo(42));
        }

        [Fact]
        public void PartialTraceKeepsOnlyFramesWithFiles()
        {
            // The final true asks for a partial trace, which drops frames that have no file
            // information, such as framework frames.
            var entry = new AssertWarningEntry("C", "m", new StackTrace(true), true);
            Assert.DoesNotContain("at System.", entry.StackTrace);
        }
    }

    public class CollectionsAndBindingTests
    {
        /// <summary>
        /// The test class is itself the event source that the binding manager subscribes to and
        /// unsubscribes from by event name.
        /// </summary>
        public event EventHandler Fired;

        [Fact]
        public void ObservableListNotifiesAReset()
        {
            var list = new ObservableList<int> { 1, 2 };
            NotifyCollectionChangedAction? seen = null;
            list.CollectionChanged += (s, e) => seen = e.Action;
            // Notify raises a Reset action whatever the list contains.
            list.Notify();
            Assert.Equal(NotifyCollectionChangedAction.Reset, seen);
        }

        [Fact]
        public void SupportTableEntriesFollowTheirLevel()
        {
            // The level given to the constructor becomes the starting level of every entry.
            // Entries are created on first access and then returned as the same object.
            var table = new MeasEnumSupportTable<DayOfWeek>(MeasEnumSupportLevel.DisabledButVisible);
            MeasEnumSupportEntry entry = table[DayOfWeek.Monday];
            Assert.Same(entry, table[DayOfWeek.Monday]);
            Assert.False(entry.Enabled);
            Assert.True(entry.Visible);
            int changes = 0;
            entry.SupportChanged += (s, e) => changes++;
            // Setting the same level a second time raises SupportChanged no more than once, so
            // only a real change notifies.
            entry.SupportLevel = MeasEnumSupportLevel.ConflictWithWarning;
            entry.SupportLevel = MeasEnumSupportLevel.ConflictWithWarning;
            Assert.Equal(1, changes);
            Assert.True(entry.Enabled && entry.ConflictExists && entry.RequiresWarning);
            // DisabledAndInvisible clears all three flags. A table built without a level starts
            // its entries enabled.
            entry.SupportLevel = MeasEnumSupportLevel.DisabledAndInvisible;
            Assert.False(entry.Visible || entry.Enabled || entry.ConflictExists);
            Assert.True(new MeasEnumSupportTable<DayOfWeek>()[DayOfWeek.Friday].Enabled);
        }

        [Fact]
        public void BindingManagerSubscribesBindsAndUnbinds()
        {
            int calls = 0;
            EventHandler handler = (s, e) => calls++;
            using (var manager = new EventBindingManager())
            {
                // The event is named by a string on the source object. Adding the same info twice
                // still leaves a single entry.
                var info = new EventBindingManager.EventBindingInfo(this, handler, "Fired");
                manager.Add(info);
                manager.Add(info);
                Assert.Single(manager.InfoList);
                // Add subscribes at once. Without that, Fired would be null here and invoking it
                // would throw.
                Fired(this, EventArgs.Empty);
                manager.Unbind();
                Assert.Null(Fired);
                // Calling Bind twice subscribes only once, so the next raise brings calls to
                // exactly 2.
                manager.Bind();
                manager.Bind();
                Fired(this, EventArgs.Empty);
                Assert.Equal(2, calls);
                // After Remove, InfoList is empty, so neither the Fired entry nor the entry with
                // an empty event name remains, and the handler is detached.
                manager.Add(new EventBindingManager.EventBindingInfo(this, handler, ""));
                manager.Remove(this, "Fired");
                Assert.Empty(manager.InfoList);
                Assert.Null(Fired);
            }
        }
    }
}
