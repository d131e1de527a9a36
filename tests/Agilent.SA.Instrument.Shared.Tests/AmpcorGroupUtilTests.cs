/*
 * Drives the correction group break dialog that AmpcorGroupUtil.PromptBreakMessage shows, on the
 * tests' shared UI thread. Ranges builds a DataDictionary with two frequency ranges, their
 * correction files and the current range number. Prompt uses a WinForms timer to poll the open
 * forms until the dialog is visible, lets the test's callback read or operate it, then clicks the
 * button the callback names. PromptBreakMessage does not return while the dialog is up, so all
 * checks run from the timer tick. An exception thrown in the callback is carried out and rethrown
 * on the test thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Physics layer")]
    public class AmpcorGroupUtilTests
    {
        // Two ranges of the correction group: 1-3 GHz with two files, 3-6 GHz with one.
        private static DataDictionary Ranges(int current)
        {
            var data = new DataDictionary("Meas");
            var start = new FrequencyParameterArray { Size = 2 };
            var stop = new FrequencyParameterArray { Size = 2 };
            start[0].Value = 1e9; stop[0].Value = 3e9;
            start[1].Value = 3e9; stop[1].Value = 6e9;
            var files = new SAListParameterArray<string> { Size = 2 };
            files[0].Value = new SAListValue<string>(new[] { "cable.csv", "horn.csv", "", "", "", "", "", "" });
            files[1].Value = new SAListValue<string>(new[] { "lna.csv", "", "", "", "", "", "", "" });
            data.Add("AmpcorGroupRangeStart", start);
            data.Add("AmpcorGroupRangeStop", stop);
            data.Add("AmpcorGroupRangeCorrFile", files);
            data.Add("AmpcorGroupRangeNum", new IntParameter { Value = current });
            data.Add("IsAmpcorGroupBreak", new BooleanParameter { Value = true });
            return data;
        }

        /// <summary>
        /// Searches the whole control tree. Single throws unless exactly one control has that name.
        /// </summary>
        private static Control Find(Form form, string name)
        {
            return form.Controls.Find(name, true).Single();
        }

        // Shows the break dialog on a UI thread; once it is up, 'act' works it and names the button that closes it (when still open).
        private static bool Prompt(DataDictionary data, Func<Form, string> act)
        {
            // Both locals are written inside the invoked delegate and read after Invoke returns.
            bool result = false;
            Exception failure = null;
            // on the tests' one UI thread (WinForms on Mono takes no new one once one has ended)
            UiThread.Instance.Invoke(() =>
            {
                // The tick handler runs on the UI thread while PromptBreakMessage waits for the
                // dialog to close.
                var poll = new System.Windows.Forms.Timer { Interval = 100 };
                poll.Tick += delegate
                {
                    Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "AmpcorGroupBreakForm");
                    // Until the dialog is shown, each tick returns and the check repeats 100 ms
                    // later.
                    if (form == null || !form.Visible)
                        return;
                    // The timer stops first so a later tick cannot run act a second time.
                    poll.Stop();
                    // Defaults to the stop button, so a failing callback still closes the dialog
                    // and lets PromptBreakMessage return.
                    string close = "_btnStop";
                    try
                    {
                        close = act(form);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    // The callback may already have closed the dialog, as the resume key does. In
                    // that case no button is clicked.
                    if (!form.IsDisposed)
                        ((Button)Find(form, close)).PerformClick();
                };
                poll.Start();
                result = AmpcorGroupUtil.PromptBreakMessage(data, "Resume Scan", "Stop Scan");
                // The timer is disposed only after the dialog has closed and the result is known.
                poll.Dispose();
                return result;
            });
            if (failure != null)
                throw failure;
            return result;
        }

        [Fact]
        public void TheBreakDialogShowsTheRangesAndResumeGoesOn()
        {
            string caption = null, title = null, details = null;
            bool detailsShown = false, detailsHiddenAgain = false;

            // Ranges(1) enters the second range, so the details describe range 2 and then the
            // just-finished range 1. The toggle is clicked twice to check both of its captions.
            bool resumed = Prompt(Ranges(1), form =>
            {
                caption = form.Text;
                title = Find(form, "_lblTitle").Text;
                details = Find(form, "_txtBoxDetails").Text;
                Button toggle = (Button)Find(form, "_btnDetails");
                toggle.PerformClick();
                detailsShown = Find(form, "_txtBoxDetails").Visible && toggle.Text == "Hide Details <<";
                toggle.PerformClick();
                detailsHiddenAgain = !Find(form, "_txtBoxDetails").Visible && toggle.Text == "Show Details >>";
                return "_btnResume";
            });

            Assert.True(resumed);
            Assert.Equal("Correction Group", caption);
            Assert.Equal("Range 2", title);
            // "Start Freq: 3" comes from range 2's start of 3e9.
            Assert.StartsWith("Now Entering - Range 2:\r\n\r\nStart Freq: 3", details);
            Assert.Contains("File 1: lna.csv", details);
            Assert.Contains("-----\r\nJust Finished - Range 1:", details);
            Assert.Contains("File 2: horn.csv", details);
            Assert.DoesNotContain("File 3", details);
            Assert.True(detailsShown);
            Assert.True(detailsHiddenAgain);
        }

        [Fact]
        public void InTheApplicationShowDetailsGoesAsKeyInputThroughItsContainerForm()
        {
            // the application's main window is the container form: the details key reaches the dialog, which has the focus
            var main = UiThread.Instance.Invoke(() => new Agilent.SA.xSA.MainForm(null));
            // The form is created on the UI thread and registered as the container form. The
            // finally block unregisters it by registering null, then disposes it on the same
            // thread.
            InstrumentServiceProvider.AddService<IContainerForm>(main);
            try
            {
                bool detailsShown = false;
                Assert.True(Prompt(Ranges(1), form =>
                {
                    Button toggle = (Button)Find(form, "_btnDetails");
                    toggle.PerformClick();
                    detailsShown = Find(form, "_txtBoxDetails").Visible && toggle.Text == "Hide Details <<";
                    return "_btnResume";
                }));
                Assert.True(detailsShown);
            }
            finally
            {
                InstrumentServiceProvider.AddService<IContainerForm>(null);
                UiThread.Instance.Invoke(() => { main.Dispose(); return true; });
            }
        }

        [Fact]
        public void StopEndsTheScan()
        {
            string details = null;
            // Range 0 is the first range. Stop makes PromptBreakMessage return false.
            Assert.False(Prompt(Ranges(0), form => { details = Find(form, "_txtBoxDetails").Text; return "_btnStop"; }));
            Assert.DoesNotContain("Just Finished", details);    // the first range has none before it
        }

        [Fact]
        public void TheResumeKeyResumes()
        {
            // Ctrl+Shift+F3 reaches the dialog's key handler as a key press does
            var keyDown = typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // OnKeyDown is protected, so it is invoked through reflection with Ctrl+Shift+F3. A
            // true result shows that the key resumed; the named _btnStop is clicked only if the
            // dialog is still open.
            Assert.True(Prompt(Ranges(1), form => { keyDown.Invoke(form, new object[] { new KeyEventArgs(Keys.Control | Keys.Shift | Keys.F3) }); return "_btnStop"; }));
        }

        [Fact]
        public void ClosingTheDialogOutsideABreakLooksForNoWindow()
        {
            DataDictionary data = Ranges(1);
            var inBreak = (BooleanParameter)data["IsAmpcorGroupBreak"];

            // With no break in effect, CloseBreakMessage returns false.
            inBreak.Value = false;
            Assert.False(AmpcorGroupUtil.CloseBreakMessage(data, false));
        }
    }
}
