using System;
using System.Threading;
using System.Windows.Forms;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// The tests' WinForms UI thread, as the application's main window has one: a message loop that
    /// runs for the life of the process (WinForms on Mono takes no new UI thread once one has ended),
    /// a control with its handle, and the thread's SynchronizationContext.
    /// </summary>
    internal sealed class UiThread
    {
        /// <summary>
        /// One UI thread for the whole process, made on first use.
        /// </summary>
        private static readonly Lazy<UiThread> s_instance = new Lazy<UiThread>(() => new UiThread());
        private readonly Thread m_thread;

        private UiThread()
        {
            ManualResetEventSlim ready = new ManualResetEventSlim();
            m_thread = new Thread(() =>
            {
                // The control is made on this thread so that its handle belongs to it.
                // CreateControl forces the handle now.
                Control = new Control();
                Control.CreateControl();
                // Read after the control exists, because WinForms installs its context on the
                // thread when the first control is made.
                Context = SynchronizationContext.Current;
                // Signalled before Run, which does not return. The constructor waits for it, so
                // Control and Context are set once the constructor returns.
                ready.Set();
                System.Windows.Forms.Application.Run();
            });
            // WinForms needs a single-threaded apartment.
            m_thread.SetApartmentState(ApartmentState.STA);
            // A background thread, so the endless loop does not keep the process alive at exit.
            m_thread.IsBackground = true;
            m_thread.Start();
            ready.Wait();
        }

        public static UiThread Instance
        {
            get { return s_instance.Value; }
        }

        public Control Control { get; private set; }

        public SynchronizationContext Context { get; private set; }

        public int ThreadId
        {
            get { return m_thread.ManagedThreadId; }
        }

        /// <summary>Runs the function on the UI thread and returns its result or throws its exception.</summary>
        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            // Send blocks until the delegate has run on the UI thread.
            Context.Send(_ =>
            {
                try
                {
                    result = func();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }, null);
            if (error != null)
                throw new AggregateException(error);
            return result;
        }
    }
}
