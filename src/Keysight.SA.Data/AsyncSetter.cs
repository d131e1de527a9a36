namespace Keysight.SA.Data
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// Sets parameter values on a worker thread, in the order they were asked for, so that the caller
    /// does not wait for the handlers of the parameter's events.
    /// </summary>
    public class AsyncSetter
    {
        private static readonly Lazy<AsyncSetter> s_Instance = new Lazy<AsyncSetter>(() => new AsyncSetter());
        private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();

        private AsyncSetter()
        {
            Thread worker = new Thread(Run) { IsBackground = true, Name = "AsyncSetter" };
            worker.Start();
        }

        public static AsyncSetter Instance
        {
            get { return s_Instance.Value; }
        }

        public void EnqueueRequest<TParameter, TValue>(AsyncSetQueueItem<TParameter, TValue> item)
            where TParameter : IParameter<TValue>
        {
            m_Queue.Add(item.Execute);
        }

        private void Run()
        {
            foreach (Action request in m_Queue.GetConsumingEnumerable())
            {
                try
                {
                    request();
                }
                catch (InvalidParameterValueException)
                {
                }
            }
        }
    }
}
