/*
 * Checks the WaitNonblockingUI task extension on both sides of the tests' WinForms UI thread. On
 * that thread the wait must keep the thread's messages running, so work posted to it still
 * completes. Off that thread the call simply blocks. A task's fault comes out as an
 * AggregateException in both cases.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class TaskExtensionMethodsTests
    {
        [Fact]
        public void WaitingOnTheUIThreadKeepsItsMessagesFlowing()
        {
            UiThread ui = UiThread.Instance;
            // The UI thread's context is registered as the SynchronizationContext service for this
            // test only, and the finally block clears it again, so later tests in the collection
            // start without it.
            InstrumentServiceProvider.AddService<SynchronizationContext>(ui.Context);
            try
            {
                // The task completes only through a message to the UI thread: a plain Wait would never return.
                bool done = ui.Invoke(() =>
                {
                    TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>();
                    SynchronizationContext.Current.Post(_ => completion.SetResult(true), null);
                    // This returns only because the wait keeps running the UI thread's queue, and
                    // that queue holds the SetResult posted just above.
                    completion.Task.WaitNonblockingUI();
                    return completion.Task.Result;
                });

                Assert.True(done);
            }
            finally
            {
                InstrumentServiceProvider.AddService<SynchronizationContext>(null);
            }
        }

        [Fact]
        public void WaitingOffTheUIThreadBlocksUntilDone()
        {
            Task task = Task.Run(() => Thread.Sleep(30));

            task.WaitNonblockingUI();

            Assert.True(task.IsCompleted);
        }

        [Fact]
        public void AFaultOfTheTaskSurfacesOnAndOffTheUIThread()
        {
            Task faulted = Task.Run(() => { throw new InvalidOperationException("sweep failed"); });

            AggregateException off = Assert.Throws<AggregateException>(() => faulted.WaitNonblockingUI());
            Assert.IsType<InvalidOperationException>(off.InnerException);

            AggregateException on = Assert.Throws<AggregateException>(() => UiThread.Instance.Invoke(() => { faulted.WaitNonblockingUI(); return 0; }));
            // Invoke wraps whatever the lambda throws in one more AggregateException, so the
            // task's own exception sits two levels down.
            Assert.IsType<InvalidOperationException>(on.InnerException.InnerException);
        }
    }
}
