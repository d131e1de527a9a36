using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;

using Agilent.Physics;
using Agilent.SA.InstInterfaces;

using Agilent.SA.Types;

using Agilent.SA.SystemInternal;

namespace Agilent.SA.Instrument.Shared.Utils
{
    /// <summary>
    ///  This is a base class for accessing physics layer instrument configuration
    ///  data. Subclasses register for the request complete event to recieve
    ///  results from the phys layer. If an application needs access to instrument 
    ///  configuration data, this class should be subclassed and the RefreshData method
    ///  should be called to communicate with the physics layer.
    ///  
    ///  Callers of this type should use the following protocol to gain access to the
    ///  results of the physics layer request, after which the phys layer data will be
    ///  available in the ConfigData property.
    ///  
    ///      1) Call RefreshData
    ///      
    ///      2) Wait on DataAvailableEvent until it is set
    ///         (indicates the processing was completed).
    ///         
    ///      3) Access the most current data via ConfigData
    ///      
    /// </summary>
    public abstract class ConfigPhysRequestBase<TReq, TData>: IDisposable 
        where TReq : PhysicsRequest
    {        
        #region Constructor & Destructor

        /// <summary>
        /// The abstract RequestName and SubscribeToRequestCompleteEvent run here, before the
        /// subclass constructor body, so overrides must not rely on subclass fields set there. If
        /// construction fails, the error is logged, Request stays null and no subscription is made.
        /// </summary>
        protected ConfigPhysRequestBase()
        {
            _stateLock = new object();
            // Starts unset, so TryGetData returns false until a first request completes.
            DataAvailableEvent = new ManualResetEvent(false);
            try
            {
                IPhysicsRequestFactories factories = InstrumentServiceProvider.GetService<IPhysicsRequestFactories>();
                PhysicsRequestFactory factory = (PhysicsRequestFactory)factories.SAPhysicsRequestFactory;
                _physicsRequest = (TReq)factory.ConstructRequest(RequestName);
            }
            catch (Exception e)
            {
                String msg = String.Format("{0}: Failed to construct request '{1}'", this.GetType().Name, RequestName);
                MessageLogger.Instance.PublishException(msg, e, EventLogEntryType.Error);
            }
            if (_physicsRequest != null)
                SubscribeToRequestCompleteEvent();
        }

        protected abstract void SubscribeToRequestCompleteEvent();
        protected abstract void UnsubscribeFromRequestCompleteEvent();
        protected abstract string RequestName { get; }
        protected abstract void ProcessCompleteEventArgs(object args);           

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A finalizer call (disposing false) does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This runs even when the request was never built and no subscription exists, so
                // overrides must tolerate that. After Close, TryGetData throws
                // ObjectDisposedException.
                UnsubscribeFromRequestCompleteEvent(); 
                DataAvailableEvent.Close();
            }
        }
         
        ~ConfigPhysRequestBase()
        {
            Dispose(false);
        }
        #endregion

        #region Methods

        //this function atomically blocks until data is available, or returns false if the wait times out
        //blocking on this function is nearly equilivant to calling while(!IsProcessing) sleep(10) -- which is stupid, but works
        public bool TryGetData(int timeoutMs, out TData data)
        {
            // A timeoutMs of Timeout.Infinite (-1) waits forever, and 0 only polls. The data
            // returned is whatever ConfigData holds when the wait ends.
            if (DataAvailableEvent.WaitOne(timeoutMs))  //this waits until man reset event is set by OnRequestCompleted
            {
                data = ConfigData;
                return true;
            }
            else
            {
                data = default(TData);
                return false;
            }
        }
        public void RefreshData()
        {
            RequestDataFromPhysics();
        }
        #endregion

        #region Properties
        public bool IsProcessing
        {
            get
            {
                return _isProcessing;
            }
        }

        /// <summary>
        /// Before any request completes, this is default(DateTime), which equals the
        /// DateTime.MinValue returned while processing.
        /// </summary>
        public DateTime ConfiDataTimestamp
        {
            get
            {
                if (_isProcessing)
                    return DateTime.MinValue;               
                // if not processing the current config data must have a meaningful timestamp
                return _lastReqestComplete; 
            }
        }
        /// <summary>
        /// Zero while processing, and also before the first request, when both timestamps are
        /// default.
        /// </summary>
        public TimeSpan RequestElapsedTime
        {
            get
            {
                if (_isProcessing)
                    return new TimeSpan(0);
                // if not processing the current request must have a meaningful timestamp
                return _lastReqestComplete - _lastRequestStart;
            }
        }
        #endregion

        #region Properties [Protected]
        /// <summary>
        /// Filled by the subclass in ProcessCompleteEventArgs.
        /// </summary>
        protected TData ConfigData { get; set; }
        protected object StateLock { get { return _stateLock; } }
        // Indicates instrument data configuration has changed and may be read from ConfigData.
        protected ManualResetEvent DataAvailableEvent { get; private set; }
        protected TReq Request { get { return _physicsRequest; } }
        #endregion

        #region Methods [Private]

        /// <summary>
        /// the callback method for processing request complete events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void OnRequestCompleted(object sender, object args)
        {            
            try
            {
                // this must be done before we mark the class as not processing
                ProcessCompleteEventArgs(args);                                
            }
            finally
            {
                SetProcessingComplete();
            }
        }
        // interlocked try-set function to flag that a physics request is being issued
        // returns false if aready processing a request
        private bool TrySetProcessing()
        {
            // A refresh while a request is in flight is dropped, not queued. Callers then wait on
            // that in-flight request.
            lock (StateLock)
            {
                if (_isProcessing)
                {
                    return false;
                }
                else
                {
                    _isProcessing = true;
                    _lastRequestStart = DateTime.Now;
                    return true;
                }
            }
        }
        private void SetProcessingComplete()
        {
            lock(StateLock)
            {
                // A completion that arrives with no request in flight sets neither the timestamp
                // nor the event.
                if (_isProcessing)
                {
                    _isProcessing = false;
                    _lastReqestComplete = DateTime.Now;

                    // Notify processing is complete and data is accessible via
                    // the protected ConfigData property.
                    DataAvailableEvent.Set();
                }
            }
            IDiagRuntimeData diag = InstrumentServiceProvider.GetService<IDiagRuntimeData>();
            if (diag != null)
                diag.AddElapsedMsIf(TraceLevel.Info, DiagRuntimeCategory.MainThread, $"{GetType().Name} Physics request '{RequestName}' completed, ConfigData now available", RequestElapsedTime.TotalMilliseconds);
        }
        // presents the request to physics for processing if not processing already
        private void RequestDataFromPhysics()
        {
            try
            {         
                if (_physicsRequest == null)
                {
                    String msg = String.Format("{0}: Failed to instantiate request '{1}' so cannot invoke {1}.Procss()", this.GetType().Name, RequestName);
                    MessageLogger.Instance.PublishData(msg, EventLogEntryType.Error);
                    return;
                }
                if (TrySetProcessing())
                {
                    // Reset comes before Process, so a completion raised synchronously inside
                    // Process sets the event and is not cleared afterwards.
                    DataAvailableEvent.Reset();
                    _physicsRequest.Process();
                }
                
            }
            catch (Exception e)
            {
                String msg = String.Format("{0}: Failed to invoke {1}.Procss()", this.GetType().Name, RequestName);
                MessageLogger.Instance.PublishException(msg, e, EventLogEntryType.Error);
                // The event stays reset, so TryGetData times out until a later refresh completes.
                lock (StateLock)
                    _isProcessing = false;  // no request is on its way; the next refresh issues one
            }
        }
        #endregion

        #region Data Members

        private TReq _physicsRequest;
        private bool _isProcessing;
        private DateTime _lastRequestStart;
        private DateTime _lastReqestComplete;
        private object _stateLock;

        #endregion        
    }
}
