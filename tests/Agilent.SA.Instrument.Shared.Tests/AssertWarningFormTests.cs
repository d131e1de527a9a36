/*
 * Checks that failing debug-assert warnings open a warning window placed over the registered
 * container form but not at its location. Repeated identical warnings are counted once, and the
 * written text holds category headers, exception messages and the calling test's name. All
 * WinForms work runs on the shared UI thread: a container form is registered as a service, and its
 * Shown handler raises the warnings and starts a timer. The timer polls until the window exists
 * and two warnings are counted, or until 100 ticks pass. It then copies the results into locals,
 * closes the forms, clears the history and the service, and releases the waiting test thread to
 * assert.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Event log")]
    public class AssertWarningFormTests
    {
        /// <summary>
        /// An empty form that only serves as the IContainerForm the warning window places itself
        /// against.
        /// </summary>
        private class ContainerForm : Form, IContainerForm
        {
        }

        [Fact]
        public void WarningsOpenTheWindowBesideTheContainerAndMergeRepeats()
        {
            int count = 0;
            bool shown = false;
            Rectangle container = Rectangle.Empty, window = Rectangle.Empty;
            string title = null, written = null;
            Icon icon = null;

            // Set on the UI thread once the results are captured; the test thread blocks on it.
            var done = new ManualResetEventSlim();
            // on the tests' one UI thread (WinForms on Mono takes no new one once one has ended)
            UiThread.Instance.Control.BeginInvoke((Action)(() =>
            {
                // A manual start position fixes the container's location, so the window's position
                // can be compared with it.
                var main = new ContainerForm { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100), Size = new Size(400, 300) };
                InstrumentServiceProvider.AddService<IContainerForm>(main);
                // A WinForms timer ticks on the UI thread, so it can inspect open forms without
                // cross-thread calls.
                var poll = new System.Windows.Forms.Timer { Interval = 100 };
                int ticks = 0;
                main.Shown += delegate
                {
                    // Two identical Markers warnings, to check that repeats count once.
                    for (int i = 0; i < 2; i++)
                        AssertUtil.DebugAssertWarning("Markers", false, "peak not found");
                    AssertUtil.DebugAssertWarning("Trace", false, new InvalidOperationException("no data"));
                    // A true condition records nothing.
                    AssertUtil.DebugAssertWarning("Trace", true, "holds");
                    poll.Start();
                };
                poll.Tick += delegate
                {
                    Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "AssertWarningForm");
                    // Keeps polling until two warnings are counted and the window is open, giving
                    // up after 100 ticks of 100 ms, about 10 s.
                    if ((AssertUtil.DebugAssertWarningCount < 2 || form == null) && ++ticks < 100)
                        return;
                    poll.Stop();
                    count = AssertUtil.DebugAssertWarningCount;
                    written = AssertUtil.GetDebugAssertWarnings();
                    if (form != null)
                    {
                        shown = form.Visible;
                        window = form.DesktopBounds;
                        title = form.Text;
                        icon = form.Icon;
                        form.Close();
                    }
                    container = main.DesktopBounds;
                    // Clearing the history and the service keeps later tests from seeing these
                    // warnings or the disposed form.
                    AssertUtil.ClearDebugAssertWarningHistory();
                    main.Close();
                    main.Dispose();
                    InstrumentServiceProvider.AddService<IContainerForm>(null);
                    done.Set();
                };
                main.Show();
            }));
            // A 60 s bound, so a stuck UI thread fails the test instead of hanging it.
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));

            Assert.True(shown);
            Assert.Equal("Debug Assert Warnings", title);
            Assert.Equal(new Size(16, 16), icon.Size);
            // Overlapping the container without sharing its location shows the window is placed
            // against it.
            Assert.True(window.IntersectsWith(container));
            Assert.NotEqual(container.Location, window.Location);

            // Three failing calls give 2 because the repeated Markers warning is merged.
            Assert.Equal(2, count);
            Assert.Contains("Category: Markers", written);
            Assert.Contains("Category: Trace", written);
            Assert.Contains("===================", written);
            Assert.Contains("no data", written);
            Assert.DoesNotContain("holds", written);
            Assert.Contains("WarningsOpenTheWindowBesideTheContainerAndMergeRepeats", written);   // the trace starts at the caller
        }
    }
}
