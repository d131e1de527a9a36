/*
 * Tests how ControlsHelper sends delegates to the UI thread, measures strings and builds window
 * titles, all against the one shared UI thread from UiThread.Instance. The first class registers
 * that thread's SynchronizationContext with InstrumentServiceProvider in its constructor, and
 * clears it and any configuration in Dispose, so the next test starts with neither. Each dispatch
 * test records the managed thread id the delegate ran on and compares it with the UI thread's. A
 * blocking Invoke on the UI thread serves as a barrier, because anything posted before it has run
 * by the time it returns.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class ControlsHelperTests : IDisposable
    {
        /// <summary>
        /// Shared UI thread that owns a live control; the timeout class below takes the same
        /// instance.
        /// </summary>
        private readonly UiThread m_ui = UiThread.Instance;

        public ControlsHelperTests()
        {
            // as the application registers its UI thread
            InstrumentServiceProvider.AddService<SynchronizationContext>(m_ui.Context);
        }

        public void Dispose()
        {
            // Registering null removes the service, so no UI context or configuration carries over
            // into the next test.
            InstrumentServiceProvider.AddService<SynchronizationContext>(null);
            InstrumentServiceProvider.AddService<IxSAConfiguration>(null);
        }

        [Fact]
        public void UIActionFromAnotherThreadRunsOnTheUIThread()
        {
            int ranOn = 0;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // Called from the test thread, so UIAction has to marshal the delegate; the event
                // reports when it ran, and 5000 ms bounds the wait.
                ControlsHelper.UIAction(m_ui.Control, () => { ranOn = Thread.CurrentThread.ManagedThreadId; done.Set(); });

                Assert.True(done.Wait(5000));
            }
            Assert.Equal(m_ui.ThreadId, ranOn);
            // on the UI thread itself it runs at once
            Assert.True(m_ui.Invoke(() => { bool ran = false; ControlsHelper.UIAction(m_ui.Control, () => ran = true); return ran; }));
        }

        [Fact]
        public void SafeBeginInvokeRunsOnTheUIThreadOnlyForALiveControl()
        {
            int ranOn = 0;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                ControlsHelper.SafeBeginInvoke(m_ui.Control, () => { ranOn = Thread.CurrentThread.ManagedThreadId; done.Set(); });
                Assert.True(done.Wait(5000));
            }
            Assert.Equal(m_ui.ThreadId, ranOn);

            // One control whose handle was created and then disposed, and one that never got a
            // handle; for both, SafeBeginInvoke has to drop the delegate instead of posting it.
            Control disposed = m_ui.Invoke(() => { Control c = new Control(); c.CreateControl(); c.Dispose(); return c; });
            Control neverShown = m_ui.Invoke(() => new Control());
            bool ran = false;
            ControlsHelper.SafeBeginInvoke(disposed, () => ran = true);
            ControlsHelper.SafeBeginInvoke(neverShown, () => ran = true);
            m_ui.Invoke(() => 0);   // the UI thread has taken what was posted before

            // The barrier above has run anything queued before it, so ran is still false only if
            // neither delegate was posted.
            Assert.False(ran);
            // A null delegate is rejected at once, even for a live control.
            Assert.Throws<ArgumentNullException>(() => ControlsHelper.SafeBeginInvoke(m_ui.Control, null));
        }

        [Fact]
        public void SafeInvokeWaitsForTheUIThreadToRunTheDelegate()
        {
            int ranOn = 0;
            // SafeInvoke blocks until the UI thread has run the delegate, so the thread id can be
            // checked without an event.
            ControlsHelper.SafeInvoke(m_ui.Control, () => ranOn = Thread.CurrentThread.ManagedThreadId);
            Assert.Equal(m_ui.ThreadId, ranOn);

            Control disposed = m_ui.Invoke(() => { Control c = new Control(); c.CreateControl(); c.Dispose(); return c; });
            bool ran = false;
            // For a disposed control, SafeInvoke returns null and does not run the delegate.
            Assert.Null(ControlsHelper.SafeInvoke(disposed, () => ran = true));
            Assert.False(ran);
        }

        [Fact]
        public void MeasuresTheSizeOfAString()
        {
            using (Bitmap bitmap = new Bitmap(400, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
            {
                SizeF one = ControlsHelper.MeasureStringSize(g, "Span", font);
                SizeF two = ControlsHelper.MeasureStringSize(g, "Span Span", font);

                // Height follows the font and not the text length, so the two sizes differ only in
                // width and their heights match to one decimal place; an empty string measures
                // zero in both dimensions.
                Assert.True(one.Width > 0 && one.Height > 0);
                Assert.True(two.Width > one.Width);
                Assert.Equal(one.Height, two.Height, 1);
                Assert.Equal(new SizeF(0, 0), ControlsHelper.MeasureStringSize(g, "", font));
            }
        }

        [Fact]
        public void TitleNamesTheConfigurationWhenSeveralAreEnabled()
        {
            XsaConfiguration config = new XsaConfiguration();
            // Selects the SA process configuration, whose name, Signal Analyzer, the titles below
            // take.
            Assert.True(config.SelectCurrentProcessConfig("SA"));
            InstrumentServiceProvider.AddService<IxSAConfiguration>(config);

            // A title that starts with either brand word is rebuilt as the brand prefix, the
            // configuration name and the rest of the title, joined by " - ". Any other title gets
            // only the name in front, and an empty title becomes the name alone.
            Assert.Equal("Keysight - Signal Analyzer - X-Series Signal Analyzer", ControlsHelper.AddConfigNameToTitle("Keysight X-Series Signal Analyzer"));
            Assert.Equal("Keysight - Signal Analyzer - Spectrum", ControlsHelper.AddConfigNameToTitle("Agilent Spectrum"));
            Assert.Equal("Signal Analyzer - Spectrum View", ControlsHelper.AddConfigNameToTitle("Spectrum View"));
            Assert.Equal("Signal Analyzer", ControlsHelper.AddConfigNameToTitle(""));
        }

        [Fact]
        public void TitleStaysWithoutAConfigurationToName()
        {
            // With no configuration service, or with one where no process configuration was
            // selected, the title comes back unchanged.
            Assert.Equal("Spectrum View", ControlsHelper.AddConfigNameToTitle("Spectrum View"));

            InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration());   // no configuration selected
            Assert.Equal("Spectrum View", ControlsHelper.AddConfigNameToTitle("Spectrum View"));
        }
    }

    [Collection("Event log")]
    public class ControlsHelperTimeoutTests
    {
        [Fact]
        public void SafeInvokeLogsATimeoutWithTheUIThreadsStackAndReturns()
        {
            UiThread ui = UiThread.Instance;
            // This class registers the UI context itself and removes it in finally, so a failed
            // assert still leaves no context behind.
            InstrumentServiceProvider.AddService<SynchronizationContext>(ui.Context);
            try
            {
                using (LocalEventLog log = new LocalEventLog())
                using (ManualResetEventSlim release = new ManualResetEventSlim())
                {
                    ui.Context.Post(_ => release.Wait(10000), null);   // the UI thread is blocked
                    bool ran = false;

                    // The 50 ms timeout runs out while the UI thread is held, so SafeInvoke logs
                    // and returns null; the delegate stays queued.
                    Assert.Null(ControlsHelper.SafeInvoke(ui.Control, () => ran = true, 50));

                    Assert.False(ran);
                    release.Set();
                    ui.Invoke(() => 0);   // the delegate still runs once the UI thread is free
                    Assert.True(ran);
                    // Exactly one entry is logged for the timeout; it is an error and includes the
                    // UI thread's call stack.
                    EventLogEntry entry = log.Entries.Single(e => e.Message.Contains("Timeout occurred in ControlsHelper.SafeInvoke."));
                    Assert.Equal(EventLogEntryType.Error, entry.EntryType);
                    Assert.Contains("UI Thread Call Stack:", entry.Message);
                }
            }
            finally
            {
                InstrumentServiceProvider.AddService<SynchronizationContext>(null);
            }
        }
    }
}
