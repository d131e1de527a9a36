using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Agilent.SA.InstInterfaces;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Diagnostics;


namespace Agilent.SA.Utils
{
    /// <summary>
    /// Extension helpers for waiting on tasks without freezing the UI thread's message processing.
    /// </summary>
    public static class TaskExtensionMethods
    {
        /// <summary>
        /// Common code for Task.Wait for both control app and SA App to call.
        ///  
        /// This method is implemented separately to avoid using a control thread
        /// on a task that is waiting on a task.
        /// 
        /// This method will revert back to a regular wait if not on the UI thread.
        /// NOTE: Most of the functions originally written as wait now need to be reorged from here to be
        /// required to be non-blocking UI at the top level of the tasks.  But that is for later.
        /// </summary>
        public static void WaitNonblockingUI(this Task t)
        {
            if (IsUIThread())
            {
                // Issue for VXG and MXOMP: after ControlApp_App started in Process sharing mode,
                // execute script and call Waitnonblockingui at OnLoad stage, timeout cannot be raised.
                // just because Control MainwinHandle.Equals(IntPtr.Zero).
                // Fix: if run in Process sharing mode, we get the main window Handle of the SA-X process.
                var process = System.Diagnostics.Process.GetCurrentProcess();
                IntPtr pointer = process.MainWindowHandle;
                process.Dispose();

                // Polls every 100 ms and pumps pending messages between polls. The UI stays
                // responsive, and work the task posts back to this thread can still run instead of
                // waiting on a blocked thread. Like Task.Wait, this throws if the task faults.
                while (!t.Wait(100))
                {
                    DoEvents();
                }
            }
            else
            {
                // Off the UI thread there are no messages to pump, so a plain blocking wait is
                // used.
                t.Wait();
            }
        }

        /// <summary>
        /// Determines if we're on the UI thread by checking each type of UI thread
        /// possibility the App uses.
        /// </summary>
        /// <returns></returns>
        private static bool IsUIThread()
        {
            // The checks run from most to least specific. Any one match counts as a UI thread.
            if (null != Dispatcher.FromThread(Thread.CurrentThread))
            {
                return true;
            }

            SynchronizationContext syncContext = InstrumentServiceProvider.GetService<SynchronizationContext>();

            if ((null != syncContext) && (SynchronizationContext.Current == syncContext))
            {
                return true;
            }

            // A Windows Forms message loop is running on this thread.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                return true;
            }

            // The process's first managed thread is treated as the UI thread even with no
            // dispatcher or message loop detected.
            if (Thread.CurrentThread.ManagedThreadId == 1)
            {
                return true;
            }

            return false;
        }

        private static void DoEvents()
        {
            var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);

            // WPF threads are pumped through their dispatcher, and all others through the Windows
            // Forms message queue.
            if (dispatcher != null)
            {
                DoEventsByDispatcher();
            }
            else
            {
                DoEventsWinForm();
            }
        }

        private static void DoEventsByDispatcher()
        {
            DispatcherFrame frame = new DispatcherFrame();
            frame.Continue = true;
            // The exit callback is queued at Background priority, so every pending item of higher
            // priority runs first. Only then does the nested frame end and PushFrame return.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);

            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        private static void DoEventsWinForm()
        {
            // First tests use Windows Form instrument
            // Based on my test, it will enter here when we execute scripts
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
