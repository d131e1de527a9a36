using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;

using Keysight.SA.InstConfInterfaces;
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using Agilent.SA.Types;


namespace Agilent.SA.Utils
{
    public static class ControlsHelper
    {
        /// <summary>
        /// Runs inline on the UI context, otherwise posts asynchronously. Off the UI thread with no
        /// UI context registered, the action never runs. If neither context exists, it runs inline.
        /// </summary>
        public static void UIAction(Control ctl, Action action)
        {
            SynchronizationContext ctxCurrent = SynchronizationContext.Current;
            SynchronizationContext ctxUi = InstrumentServiceProvider.GetService<SynchronizationContext>();

            if (ctxCurrent != ctxUi)
            {
                if (ctxUi != null)
                {
                    ctxUi.Post((obj) =>
                    {
                        action();
                    }, null);
                }
            }
            else
            {
                action();
            }
        }

        /* inspired by http://msdn.microsoft.com/en-us/magazine/cc100932.aspx
         * SafeBeginInvoke = same as BeginInvoke, but guards against:
         *  - del == null:
         *      BeginInvoke will throw NRE
         *  - del is already disposed:
         *      BeginInvoke will throw ODE. Can happen on application close.
         *  - the UI thread is not responsive (e.g. blocked)
         *      BeginInvoke will block.
         */
        public static void SafeBeginInvoke(Control ctl, MethodInvoker del)
        {
            if (ctl == null || del == null)
                throw new ArgumentNullException("ctl or del");

            if (ctl.IsDisposed)
                return;

            SynchronizationContext ctx = SynchronizationContext.Current;
            SynchronizationContext ctxUi = InstrumentServiceProvider.GetService<SynchronizationContext>();
            if (ctxUi == null)
                return;

            // The posted call runs later, so DoInvoke re-checks disposal on the UI thread.
            if (ctx != ctxUi)
            {
                // A failing Post is swallowed, so del is then never run.
                try
                {
                    ctxUi.Post(obj =>
                    {
                        DoInvoke(ctl, del);
                    }, null);
                }
                catch (Exception)
                {
                    string ctlInfo = "";
                    if (ctl != null)
                    {
                        ctlInfo = String.Format("Control: {0}[{1}]", ctl.GetType().Name, ctl.Name);
                    }
                }
            }
            else
            {
                DoInvoke(ctl, del);
            }
        }

        private static void DoInvoke(Control ctl, MethodInvoker del)
        {
            // A control with no handle and no parent cannot marshal or draw, so the call is
            // skipped.
            if (ctl.IsDisposed || (ctl.IsHandleCreated == false && ctl.Parent == null))
                return;

            del();
        }

        /// <summary>
        /// Returns null if the control is disposed, has no handle and no parent, or the wait times
        /// out. A timed-out call stays queued and may still run later.
        /// </summary>
        public static object SafeInvoke(Control ctl, MethodInvoker del, int timeoutMs = 5000)
        {
            object ret = null;
            if (ctl == null || del == null)
                throw new ArgumentNullException("ctl or del");

            if (ctl.IsDisposed)
                return ret;

            try
            {
                if (ctl.IsHandleCreated == false && ctl.Parent == null)
                    return ret;
                SynchronizationContext ctx = SynchronizationContext.Current;
                SynchronizationContext ctxUi = InstrumentServiceProvider.GetService<SynchronizationContext>();
                // With no UI context and no current context, del runs on the calling thread.
                if (ctx != ctxUi)
                {
                    // Using Invoke causes deadlocks.  Since SafeInvoke still returns a value,
                    // BeginInvoke/EndInvoke are used to wait on a timeout.
                    IAsyncResult asyncResult = ctl.BeginInvoke(del);
                    if (!asyncResult.AsyncWaitHandle.WaitOne(timeoutMs))
                    {
                        StringBuilder sbTimeout = new StringBuilder();
                        sbTimeout.Append("Timeout occurred in ControlsHelper.SafeInvoke.");
                        sbTimeout.AppendLine();
                        sbTimeout.AppendLine();

                        // The timeout occurred, which indicates that the dispatcher thread is blocked or otherwise not processing the UI updates that we're waiting on. 
                        // Log the UI thread's call stack to help diagnose what is blocking the UI.
                        sbTimeout.AppendLine("UI Thread Call Stack:");
                        sbTimeout.Append(StackUtil.GetUIThreadStackTrace());
                        MessageLogger.Instance.PublishData(sbTimeout.ToString(), EventLogEntryType.Error);
                    }
                    else
                        ret = ctl.EndInvoke(asyncResult);
                }
                else
                {
                    del();
                }
            }
            catch (ObjectDisposedException)
            {
            }

            return ret;
        }


        /// <summary>
        /// Decided only by thread name, not by the SynchronizationContext comparison used elsewhere
        /// in this class.
        /// </summary>
        public static bool IsUIThread
        {
            get
            {
                if(Thread.CurrentThread.Name == "IacUI")
                {
                    return true;
                }

                return false;
            }

        }
        /// <summary>
        /// Calls to this method are removed from builds without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DebugVerifyIsUiThread()
        {
            SynchronizationContext ctxCurrent = SynchronizationContext.Current;
            SynchronizationContext ctxUi = InstrumentServiceProvider.GetService<SynchronizationContext>();
            if (ctxCurrent != ctxUi)
            {
                if (ctxUi != null)
                {
                    // Threads running a WPF dispatcher context are accepted as UI threads.
                    if (ctxCurrent?.GetType() != typeof(DispatcherSynchronizationContext))
                    {
                        AssertUtil.DebugAssert("DebugVerifyIsUiThread", false,
                        string.Format("The current thread (Name={0}) is not a GUI thread, but attempts a GUI operation. Did you forget ControlsHelper.Safe(Begin)Invoke?" +
                                      "Or do you use WPF's dispatcher? Current thread's SynchronizationContext={1}, UI thread's SynchronizationContext={2}",
                                      Thread.CurrentThread.Name, ctxCurrent?.GetType().ToString(), ctxUi.GetType().ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Empty or null text measures 0x0. Otherwise this returns the bounds of one range spanning
        /// the whole text, laid out in a 1000x1000 box.
        /// </summary>
        public static SizeF MeasureStringSize(System.Drawing.Graphics g, string text, Font f)
        {
            if (text == null || text.Length == 0)
                return new SizeF(0, 0);

            // if you deal with long strings here you will have problems as the setmeasurecharacter ranges 
            // has a 32 character limit... it throws ArgumentException - Character ranges are limited to 32 
            // ranges. Parameter name: measurableCharacterRanges
            // But there are much more serious issues with long strings, because you pass the string
            // as one parameter you can only make a string with and the string of 32 characters wide
            // so using measureMutiString or something similar will not give the correct measurement.
            // So for changes to this function do not ignore long strings!

            // Measure only the string, not at a position, and not bounded.
            RectangleF rectLong = new RectangleF(0, 0, 1000, 1000);

            CharacterRange[] charRanges = { new CharacterRange(0, text.Length) };


            //Need to set the TextRenderingHint to SystemDefault in order to get the non aliased text
            //so that the text mesurments return the location of the visible text only.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;

            // Make a string format for the character ranges, but don't wrap.
            using (StringFormat sfLong = new StringFormat())
            {
                sfLong.SetMeasurableCharacterRanges(charRanges);
                Region[] stringLayoutRects = g.MeasureCharacterRanges(text, f, rectLong,
                    sfLong);

                if (stringLayoutRects != null)
                {
                    // Only one range was set, so only index 0 exists.
                    rectLong = stringLayoutRects[0].GetBounds(g);
                    stringLayoutRects[0].Dispose();
                    stringLayoutRects = null;
                }
            }

            return new SizeF(rectLong.Width, rectLong.Height);

        }

        /// <summary>
        /// With config "Lab": "Spectrum" becomes "Lab - Spectrum" and an empty title becomes "Lab".
        /// A title naming the company is rebuilt with the company name first.
        /// </summary>
        public static string AddConfigNameToTitle(string originalTitle)
        {
            string configName = string.Empty;
            IxSAConfiguration ixConfigService = InstrumentServiceProvider.GetService<IxSAConfiguration>();
            if (ixConfigService == null || !ixConfigService.IsCurrentProcessConfigDisplayable)
                return originalTitle;

            configName = ixConfigService.CurrentProcessConfig.DisplayName;
            if (string.IsNullOrEmpty(configName))
                return originalTitle;

            string configureTitle = null;
            if (ProductNames.ContainsAnyCompanyName(originalTitle))
            {
                configureTitle = string.Format("{0} - {1} - {2}", ProductNames.CompanyName, configName, ProductNames.RemoveAllCompanyNames(originalTitle));
            }
            else if (string.IsNullOrEmpty(originalTitle))
            {
                configureTitle = String.Format("{0}", configName);
            }
            else
            {
                configureTitle = string.Format("{0} - {1}", configName, originalTitle);
            }

            return configureTitle;

        }



    }
}
