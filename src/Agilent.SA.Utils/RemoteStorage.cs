/*
 * Fetches ranges or single offsets of stored data through caller-supplied load callbacks on one
 * background thread, and tracks for each storage type which span and which offsets are already
 * held locally. A caller asks through GetDataAtOffsets; when the request reaches past the local
 * stop index, a LoadDataFromStorage request is queued and the caller waits on it. The access
 * thread dequeues it in ExecuteDataAccess and invokes the callback in RequestLoadOfData. It then
 * blocks until ReadComplete applies the result to the indices and loaded-offset flags and releases
 * it. StartDataAccess must run before requests can be queued, SetLocalStorageSize or Clear before
 * single-offset requests, and the load delegates before any load happens.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;//ManualResetEvent

using Agilent.SA.Types;

namespace Agilent.SA.Utils
{
    #region RemoteStorage Class
    /// <summary>
    /// The class defintion for RemoteStorage.
    /// </summary>
    public class RemoteStorage: IDisposable
    {
        #region Members
        /// <summary>
        /// Per storage index, true once the access thread has promoted a pending preload; while
        /// true, loads wait for ReadComplete and single-offset requests are allowed.
        /// </summary>
        private bool[]      m_accessRemoteStorage;
        /// <summary>
        /// Set for every storage by AccessRemoteStorage = true; it lets block requests through
        /// before access is active, and RequestLoadOfData turns it into m_accessRemoteStorage on
        /// the access thread.
        /// </summary>
        private bool[]      m_preLoadNeeded;
        /// <summary>
        /// Caller-supplied capability per storage; a storage whose entry is false never queues any
        /// request, aborts included, whatever the other flags say.
        /// </summary>
        bool[] _hasRemoteStorageAccess = null;
        /// <summary>
        /// Span already loaded locally per storage; both ends start at 0, Clear sets them to -1,
        /// and UpdateCompleteData moves the stop only forward.
        /// </summary>
        private long[]      m_localStartIndex;
        private long[]      m_localStopIndex;
        /// <summary>
        /// Length used for each loaded-offset table when Clear rebuilds it.
        /// </summary>
        private int[]       m_localStorageSize;
        
        private int         m_bufferLoadSize;
        /// <summary>
        /// Margin added past the requested or current stop so each block load reaches ahead;
        /// recomputed whenever BufferLoadSize changes.
        /// </summary>
        private int         m_triggerOffsetSize;
 
        /// <summary>
        /// Values held before the last Set call, kept so UpdateCompleteData can assert that the
        /// stop index has not moved back.
        /// </summary>
        private long[]      m_previousStartIndex;
        private long[]      m_previousStopIndex;

        private double      m_triggerPercentage;

        protected bool              m_runRemoteAccessThread;
        protected Thread            m_accessThread;

        private int[]               m_endPointIndexes;

        public event EventHandler DataResultsAvailable;
        /// <summary>
        /// One flag per offset per storage, true once that offset has been loaded; a single-offset
        /// request is queued only while its flag is false. Rows stay null until SetLocalStorageSize
        /// or Clear allocates them.
        /// </summary>
        private bool[][]            m_loadedIndexes;

        private LoadDataCallback                LoadData;
        private LoadSingleDataCallback          LoadSingleData;
        private NumberOfItemsStoredCallBack     NumberOfItemsStored;

        /// <summary>
        /// The access thread waits on this after a successful load until ReadComplete, RequestAbort
        /// or StopDataAccess sets it.
        /// </summary>
        private ManualResetEvent    m_loadingBlock      = new ManualResetEvent(true);
        /// <summary>
        /// Signaled whenever the queue may hold work; the access thread resets it only while
        /// holding m_loadBufferLock and finding the queue empty.
        /// </summary>
        protected ManualResetEvent  m_loadRequestBlock     = new ManualResetEvent(true);
        /// <summary>
        /// Reset when a request is queued and set when the access thread empties the queue;
        /// WaitForStorageRequestBufferToClear waits on it.
        /// </summary>
        protected ManualResetEvent  m_buffersClearedEvent   = new ManualResetEvent(true);

        /// <summary>
        /// Requests filled by callers and drained by the access thread; the queue is synchronized,
        /// but every use also takes m_loadBufferLock to keep it consistent with the events.
        /// </summary>
        private Queue               m_loadDataRequests;
        private WaitCallback        m_updateDataCallBack;
        /// <summary>
        /// Single reused instance into which ReadComplete copies each result before applying it.
        /// </summary>
        private RemoteStorageEventArgs  m_eventDataCopy;

        /// <summary>
        /// Held by GetDataAtOffsets while it compares the request with the local span, by
        /// RequestLoadOfData for the whole load including its wait, and by Clear.
        /// </summary>
        private object              m_readDataLock = new Object();
        /// <summary>
        /// Guards the queue together with m_loadRequestBlock and m_buffersClearedEvent, so a
        /// request added between the thread's empty check and its Reset cannot be missed.
        /// </summary>
        private object              m_loadBufferLock = new Object();
        
        private TraceSwitch         m_debug;
        
        private string              m_name = "RemoteStorage";
        #endregion

        #region Delegates

        public delegate long LoadDataCallback(long startOffset, long stopOffset, StoredGramType storageType);
        public delegate long LoadSingleDataCallback(long offset, StoredGramType storageType);
        public delegate int NumberOfItemsStoredCallBack(int gramType);
        public delegate void AbortCallBack();

        #endregion

        #region Constructors
        /// <summary>
        /// Sizes every per-storage array to numOfStorages, one entry per StoredGramType value used
        /// as an index, with all storages inactive and no preload pending. Loaded-offset rows are
        /// not allocated here, and the trigger offset is derived from bufferLoadSize.
        /// </summary>
        public RemoteStorage(bool[] hasRemoteStorageAccess, int numOfStorages, int localStorageSize, int bufferLoadSize, double triggerPercentage)
        {
            m_debug = new TraceSwitch(m_name, "Remote Storage System");
            _hasRemoteStorageAccess = hasRemoteStorageAccess;
            if (numOfStorages > 0)
            {
                m_loadedIndexes = new bool[numOfStorages][];
            }
            else
            {
                AssertUtil.DebugAssert(m_name, false, "Number of remote storages must be greater than 0");
            }

            if (_hasRemoteStorageAccess.Length != numOfStorages)
            {
                AssertUtil.DebugAssert(m_name, false, "Number of remote storages must be equal number of storages to be accessed.");
            }

            m_localStorageSize = new int[numOfStorages];
            m_accessRemoteStorage = new bool[numOfStorages];
            m_preLoadNeeded = new bool[numOfStorages];
            
            for (int storeIndex = 0; storeIndex < numOfStorages; storeIndex++)
            {
                m_localStorageSize[storeIndex] = localStorageSize;
                m_accessRemoteStorage[storeIndex] = false;
                m_preLoadNeeded[storeIndex] = false;
            }

            m_localStartIndex = new long[numOfStorages];
            m_localStopIndex = new long[numOfStorages];

            m_previousStartIndex = new long[numOfStorages];
            m_previousStopIndex = new long[numOfStorages];

            m_bufferLoadSize = bufferLoadSize;
            m_triggerPercentage = triggerPercentage;

            SetTriggerOffsetSize(m_bufferLoadSize, m_triggerPercentage);

            m_endPointIndexes = new int[2];

            m_loadDataRequests = Queue.Synchronized(new Queue());
            m_eventDataCopy = new RemoteStorageEventArgs();

            m_updateDataCallBack = new WaitCallback(UpdateCompleteData);

        }
        #endregion

        #region Methods

        /// <summary>
        /// Also reallocates that storage's loaded-offset table if its length changed, then clears
        /// it, so every offset counts as not loaded.
        /// </summary>
        public void SetLocalStorageSize(int storageIndex, int size)
        {
            m_localStorageSize[storageIndex] = size;
            InitializePausedIndexTable(storageIndex, size);
        }

        #region Properties

        /// <summary>
        /// Setting this recomputes the trigger offset with the current percentage, e.g. 1000 at
        /// 0.25 gives 250.
        /// </summary>
        public int BufferLoadSize
        { 
            get{return m_bufferLoadSize;} 
            set
            {
                m_bufferLoadSize = value; 
                SetTriggerOffsetSize(m_bufferLoadSize, m_triggerPercentage);
            }
        }

        public long GetLocalStartIndex(int storageIndex)
        {
            return m_localStartIndex[storageIndex]; 
        }

        /// <summary>
        /// Records the old value first so UpdateCompleteData can compare against it.
        /// </summary>
        public void SetLocalStartIndex(int storageIndex, long startIndexValue)
        {
            m_previousStartIndex[storageIndex] = m_localStartIndex[storageIndex];
            m_localStartIndex[storageIndex] = startIndexValue;
        }

        public long GetLocalStopIndex(int storageIndex)
        {
            return m_localStopIndex[storageIndex];
        }

        public void SetLocalStopIndex(int storageIndex, long stopIndexValue)
        {
            m_previousStopIndex[storageIndex] = m_localStopIndex[storageIndex];
            m_localStopIndex[storageIndex] = stopIndexValue;
        }

        /// <summary>
        /// Returns -1 when no NumberOfItemsStored delegate is set.
        /// </summary>
        public int NumOfItemsStored(int gramType)
        {
            int returnValue = -1;

            if (NumberOfItemsStored != null)
            {
                returnValue = NumberOfItemsStored(gramType);
            }

            return returnValue;
        }

        
        /// <summary>
        /// Applies to every storage: true only marks a preload, which the access thread turns into
        /// active access on its next load, while false drops both flags at once.
        /// </summary>
        public bool AccessRemoteStorage
        {
            set
            {
                for (int index = 0; index < m_loadedIndexes.Length; index++)
                {
                    if (value)
                    {
                        m_preLoadNeeded[index] = true;
                    }
                    else
                    {
                        m_preLoadNeeded[index] = false;
                        m_accessRemoteStorage[index] = false;
                    }
                }           
            }
        }

        /// <summary>
        /// Turning access off keeps later loads from waiting, and setting m_loadingBlock releases
        /// an access thread already waiting in RequestLoadOfData; queued requests stay queued.
        /// </summary>
        public void RequestAbort()
        {
            AccessRemoteStorage = false;
            m_loadingBlock.Set();
        }

        #endregion

        
        /// <summary>
        /// A single offset is queued only when it lies past the local stop index and its loaded
        /// flag is still false; see GetDataAtOffsets.
        /// </summary>
        public void GetSingleDataAtOffset(long index, StoredGramType storageType)
        {
            GetDataAtOffsets(index, index, true, false, storageType);
        }

        /// <summary>
        /// Decides whether a request needs the access thread and, if so, queues it and waits.
        /// Single-offset requests need active access; block requests also pass on a pending preload
        /// or an abort; all need a running access thread and the storage's capability flag.
        /// </summary>
        public void GetDataAtOffsets(long startIndex, long stopIndex, bool loadSingleOffset, bool abortRequest, StoredGramType storageType)
        {
            // storageType must map into 0..numOfStorages-1.
            int storageIndex = ConvertStorageTypeToIndex(storageType);
            bool accessDataStorage = (loadSingleOffset ? (m_accessRemoteStorage[storageIndex] && 
                _hasRemoteStorageAccess[storageIndex]) :  
                (m_accessRemoteStorage[storageIndex] || m_preLoadNeeded[storageIndex] || abortRequest)
                ) && m_accessThread != null && _hasRemoteStorageAccess[storageIndex];
            
            bool sendLoadRequest = false;
            bool doLoad = false;
            bool outOfRange = false;

            long tempStart = startIndex;
            long tempStop = stopIndex;
            long adjustedStop = 0;
            long logicAddress = 0;

            if (accessDataStorage)
            {
                // An abort skips the range check, deactivates this storage, and is queued without
                // waiting for it to be handled.
                if(abortRequest)
                {
                    sendLoadRequest = true;
                    m_preLoadNeeded[storageIndex] = false;
                    m_accessRemoteStorage[storageIndex] = false;
                }
                else
                {
                    lock (m_readDataLock)
                    {
                        if (tempStart >= 0 && m_localStartIndex[storageIndex] > tempStart)
                        {
                            outOfRange = true;
                        }

                        // Only a request reaching past the local stop index can cause a load;
                        // anything inside the span is treated as already available.
                        if (m_localStopIndex[storageIndex] < tempStop)
                        {
                            // Single path: the flag checked sits one below the requested index.
                            // For example, startIndex 5 checks and loads offset 4, and startIndex
                            // 0 uses offset 0; an index beyond the table loads nothing.
                            if (loadSingleOffset && m_localStopIndex[storageIndex] > -1)
                            {
                                logicAddress = startIndex > 0 ? (startIndex-1) : 0;
                                if (startIndex > -1 && startIndex < m_loadedIndexes[storageIndex].Length)
                                {
                                    doLoad = m_loadedIndexes[storageIndex][logicAddress] == false;
                                }
                                else
                                {
                                    doLoad = false;
                                }
                            }
                            else
                            {
                                // Block path: loads from the current stop to past the request plus
                                // the trigger offset. With stop 100 and offset 250, a request to
                                // 200 gives 350 and a request to 400 gives 650.
                                doLoad = true;

                                // After Clear the stop is -1; starting from 0 keeps the requested
                                // range non-negative. A single-offset request arriving then also
                                // takes this path, and is sent as offset 0 because logicAddress
                                // stays 0.
                                if (m_localStopIndex[storageIndex] < 0)
                                {
                                    m_localStopIndex[storageIndex] = 0;
                                }

                                adjustedStop = tempStop > (m_localStopIndex[storageIndex] + m_triggerOffsetSize) ? 
                                    (tempStop + m_triggerOffsetSize) : 
                                    (m_localStopIndex[storageIndex] + m_triggerOffsetSize);
                            }
                        }
                        
                        if (doLoad)
                        {
                            if(loadSingleOffset)
                            {
                                startIndex = logicAddress;
                                stopIndex = logicAddress;
                            }
                            else
                            {
                                startIndex = m_localStopIndex[storageIndex];
                                stopIndex = adjustedStop;
                            }
                            
                            sendLoadRequest = true;
                        }
                    }
                }

                if (sendLoadRequest)
                {
                    LoadDataFromStorage loadDataRequest = new LoadDataFromStorage();
                    loadDataRequest.StartIndex = startIndex;
                    loadDataRequest.StopIndex = stopIndex;
                    loadDataRequest.SingleLoadRequest = loadSingleOffset;
                    loadDataRequest.AbortRequest = abortRequest;
                    loadDataRequest.StorageType = storageType;
                                    
                    // Reset, enqueue and Set happen under the lock the access thread uses for its
                    // empty check, so the thread cannot reset the wake-up event after this request
                    // is in the queue.
                    lock (m_loadBufferLock)
                    {
                        m_buffersClearedEvent.Reset();
                        m_loadDataRequests.Enqueue(loadDataRequest); 
                        m_loadRequestBlock.Set();
                    }

                    // Non-abort callers wait on the request; the access thread calls
                    // TransactionComplete on it after loading, and ClearRequestQueue completes it
                    // if an abort or StopDataAccess empties the queue first.
                    if (!loadDataRequest.AbortRequest)
                    {
                        loadDataRequest.WaitForData();
                    }
                }
            }
        }


        /// <summary>
        /// Runs on the access thread. It invokes the load callback with m_loadingBlock reset and,
        /// when access is active, waits for ReadComplete to set it before releasing m_readDataLock.
        /// Returns true only when the callback reported more than zero items; exceptions from the
        /// callbacks are swallowed and give false.
        /// </summary>
        protected bool RequestLoadOfData(long startIndex, long stopIndex, bool loadSingleOffset, StoredGramType storageType)
        {
            int storageIndex = ConvertStorageTypeToIndex(storageType);
            bool loadedOffsets = false;
            long tempStart = startIndex;
            long tempStop = stopIndex;
            long loadedItems = 0;

            if (m_debug.TraceVerbose)
            {
                Trace.WriteLineIf(m_debug.TraceVerbose, "RequestLoadOfData", m_name);
            }

            lock (m_readDataLock)
            {
                try
                {
                    // The first load after AccessRemoteStorage = true activates the storage, so
                    // this and later loads wait for their results.
                    if (m_preLoadNeeded[storageIndex])
                    {
                        m_accessRemoteStorage[storageIndex] = true;
                        m_preLoadNeeded[storageIndex] = false;
                    }

                    // Nothing is loaded unless LoadData is set, even for single requests; a single
                    // request without LoadSingleData goes through LoadData with start equal to
                    // stop.
                    if (LoadData != null)
                    {
                        if (loadSingleOffset && LoadSingleData != null)
                        {
                            // Reset before the callback so that a ReadComplete fired during or
                            // after it leaves the event set and the wait cannot miss it.
                            m_loadingBlock.Reset();
                            loadedItems = LoadSingleData(startIndex, storageType);
                        }
                        else
                        {
                            m_loadingBlock.Reset();
                            loadedItems = LoadData(startIndex, stopIndex, storageType);
                        
                            if (m_debug.TraceVerbose)
                            {
                                Trace.WriteLine("RequestLoadOfData - StartIndex: " + startIndex.ToString() + " StopIndex: " + stopIndex.ToString(), m_name);
                            }
                        }
                    
                        // A count of zero or less means no result will arrive, so the event is set
                        // to keep the wait from blocking forever.
                        if(loadedItems <= 0)
                        {
                            m_loadingBlock.Set();
                        }
                        else
                        {
                            loadedOffsets = true;
                        }
                    
                        //Suspend until data is loaded
                        if (m_accessRemoteStorage[storageIndex])
                        {
                            //Block here until main thread has updated data
                            m_loadingBlock.WaitOne();
                        }
                    }
                }
                catch
                {
                    loadedOffsets = false;
                }
            }
            return loadedOffsets;
        }

        /// <summary>
        /// Sends an abort for StoredGramType.UNDEFINED; it is queued only if that type passes the
        /// checks in GetDataAtOffsets, and the call returns without waiting for it to be handled.
        /// </summary>
        public void ClearStorageRequestBuffer()
        {
            if (m_debug.TraceVerbose)
            {
                Trace.WriteLineIf(m_debug.TraceVerbose, "ClearStorageRequestBuffer", m_name);
            }

            GetDataAtOffsets(0, 0, false, true, StoredGramType.UNDEFINED);
        }
        
        public void WaitForStorageRequestBufferToClear()
        {
            m_buffersClearedEvent.WaitOne();
        }


        /// <summary>
        /// Starts the access thread once; a second call does nothing until StopDataAccess clears
        /// the run flag.
        /// </summary>
        public void StartDataAccess()
        {
            if (m_runRemoteAccessThread == false)
            {
                m_runRemoteAccessThread = true;
                m_accessThread = new Thread(new ThreadStart(ExecuteDataAccess));
                m_accessThread.Name = "Remote Storage Access Thread";
                m_accessThread.Start();
            }
        }

        /// <summary>
        /// Loop of the access thread: sleep until a request is queued, take one, handle it,
        /// complete it, and signal m_buffersClearedEvent once the queue has drained. It exits after
        /// StopDataAccess clears the run flag and wakes it.
        /// </summary>
        protected void ExecuteDataAccess()
        {
            LoadDataFromStorage dataLoadRequest = null;
            long startIndex;
            long stopIndex;
            bool singleLoad;
            bool abortRequest;
            int requestCount = 0;
            StoredGramType storageType = StoredGramType.UNDEFINED;
            while (m_runRemoteAccessThread == true)
            {
                if (m_runRemoteAccessThread)
                {
                    lock (m_loadBufferLock)
                    {
                        // Reset only under the lock and only when the queue is empty;
                        // GetDataAtOffsets enqueues and sets under the same lock.
                        requestCount = m_loadDataRequests.Count;
                        if (requestCount == 0 && m_runRemoteAccessThread)
                        {
                            m_loadRequestBlock.Reset();
                        }
                    }
                    m_loadRequestBlock.WaitOne();

                    lock (m_loadBufferLock)
                    {
                        if (m_loadDataRequests.Count > 0)
                        {
                            dataLoadRequest = m_loadDataRequests.Dequeue() as LoadDataFromStorage;
                        }
                    }

                    if (dataLoadRequest != null)
                    {
                        startIndex = dataLoadRequest.StartIndex;
                        stopIndex = dataLoadRequest.StopIndex;
                        singleLoad = dataLoadRequest.SingleLoadRequest;
                        abortRequest = dataLoadRequest.AbortRequest;
                        storageType = dataLoadRequest.StorageType;

                        // An abort completes and drops everything still queued instead of loading.
                        if(abortRequest)
                        {
                            ClearRequestQueue();
                        }
                        else
                        {
                            RequestLoadOfData(startIndex, stopIndex, singleLoad, storageType);
                        }
                        // Releases the caller waiting in GetDataAtOffsets whether or not the load
                        // succeeded.
                        dataLoadRequest.TransactionComplete();
                        
                        lock (m_loadBufferLock)
                        {
                            // Cleared so the next pass cannot handle the same request again when
                            // the queue turns out empty.
                            dataLoadRequest = null;
                            if (m_loadDataRequests.Count == 0)
                            {
                                m_buffersClearedEvent.Set();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Completes every queued request so no caller stays blocked, empties the queue, and
        /// deactivates all storages.
        /// </summary>
        protected void ClearRequestQueue()
        {
            if (m_debug.TraceVerbose)
            {
                Trace.WriteLineIf(m_debug.TraceVerbose, "ClearRequestQueue", m_name);
            }

            LoadDataFromStorage dataLoadRequest = null;
            lock (m_loadBufferLock)
            {
                int itemCount = m_loadDataRequests.Count;
                for (int i = 0; i < itemCount ; i++)
                {
                    dataLoadRequest = m_loadDataRequests.Dequeue() as LoadDataFromStorage;
                    if(dataLoadRequest != null)
                    {
                        dataLoadRequest.TransactionComplete();
                    }
                }
                m_loadDataRequests.Clear();

                for (int index = 0; index < m_loadedIndexes.Length; index++)
                {
                    m_preLoadNeeded[index] = false;
                    m_accessRemoteStorage[index] = false;
                }
            }
            
        }


        /// <summary>
        /// Order matters: the run flag is cleared first so the loop exits, m_loadingBlock releases
        /// a wait inside RequestLoadOfData, queued callers are completed, and m_loadRequestBlock
        /// wakes an idle thread. The join waits at most 15 seconds; the thread reference is dropped
        /// either way, which stops GetDataAtOffsets from queuing.
        /// </summary>
        public void StopDataAccess()
        {
            m_runRemoteAccessThread = false;
            
            m_loadingBlock.Set();

            ClearRequestQueue();

            m_loadRequestBlock.Set();
            
            if (null != m_accessThread)
            {
                m_accessThread.Join(15000);
            }

            m_accessThread = null;
        }

        /// <summary>
        /// Only one callback is held: while one is set, a second call is ignored until
        /// RemoveLoadDataDelegate clears it.
        /// </summary>
        public void SetLoadDataDelegate(LoadDataCallback loadDataCallbackMethod)
        {
            if (null == LoadData)
            {
                LoadData += loadDataCallbackMethod;
            }
        }

        /// <summary>
        /// Leaves LoadData null, so RequestLoadOfData loads nothing until a new delegate is set.
        /// </summary>
        public void RemoveLoadDataDelegate()
        {
            if (null != LoadData)
            {
                Delegate[] methodDeleleteList = LoadData.GetInvocationList();
                LoadData -= (LoadDataCallback)methodDeleleteList[0];
                LoadData = null;
            }                
        }

        /// <summary>
        /// Same one-callback rule as SetLoadDataDelegate; single-offset loads fall back to LoadData
        /// while this is unset.
        /// </summary>
        public void SetLoadSingleDataDelegate(LoadSingleDataCallback loadSingleDataCallbackMethod)
        {
            if (null == LoadSingleData)
            {
                LoadSingleData += loadSingleDataCallbackMethod;
            }
        }

        public void RemoveLoadSingleDataDelegate()
        {
            if (null != LoadSingleData)
            {
                Delegate[] methodDeleleteList = LoadSingleData.GetInvocationList();
                LoadSingleData -= (LoadSingleDataCallback)methodDeleleteList[0];
                LoadSingleData = null;
            }
        }

        /// <summary>
        /// Same one-callback rule; while unset, NumOfItemsStored returns -1.
        /// </summary>
        public void SetNumberOfItemsStoredDelegate(NumberOfItemsStoredCallBack numberOfItemsStoredMethod)
        {
            if (null == NumberOfItemsStored)
            {
                NumberOfItemsStored += numberOfItemsStoredMethod;
            }
        }

        public void RemoveNumberOfItemsStoredDelegate()
        {
            if (null != NumberOfItemsStored)
            {
                Delegate[] methodDeleleteList = NumberOfItemsStored.GetInvocationList();
                NumberOfItemsStored -= (NumberOfItemsStoredCallBack)methodDeleleteList[0];
                NumberOfItemsStored = null;
            }
        }


        /// <summary>
        /// Rounds halves away from zero: 10 at 0.25 gives 2.5, stored as 3.
        /// </summary>
        protected void SetTriggerOffsetSize(int localStorageSize, double triggerPercentage)
        {
            m_triggerOffsetSize = (int)Math.Round(localStorageSize*triggerPercentage, MidpointRounding.AwayFromZero);
        }


        /// <summary>
        /// Allocates a new row only when it is missing or has another length, then clears it.
        /// </summary>
        protected void InitializePausedIndexTable(int storageIndex, int size)
        {
            if (m_loadedIndexes[storageIndex] == null || m_loadedIndexes[storageIndex].Length != size)
            {
                m_loadedIndexes[storageIndex] = new bool[size];
            }
            DefaultPausedIndexTable(storageIndex);
        }

        protected void DefaultPausedIndexTable(int storageIndex)
        {
            if (m_loadedIndexes[storageIndex] != null)
            {
                for(int index = 0; index < m_loadedIndexes[storageIndex].Length; index++)
                {
                    m_loadedIndexes[storageIndex][index] = false;
                }
            }
        }

        /// <summary>
        /// Handler for load results; it takes no lock, which lets it run while the access thread
        /// waits holding m_readDataLock. The data is applied before m_loadingBlock is set, so the
        /// access thread resumes with the indices already updated. The event is raised and the
        /// thread released even when the result is missing or unsuccessful.
        /// </summary>
        public void ReadComplete(object sender, EventArgs e)
        {
            RemoteStorageEventArgs eventArg = (e != null || e != EventArgs.Empty) ? e as RemoteStorageEventArgs : null;

            if(eventArg != null)
            {
                // Copied into the shared instance, then applied.
                m_eventDataCopy.SinglePlaybackIndex = eventArg.SinglePlaybackIndex;
                m_eventDataCopy.SingleUpdate = eventArg.SingleUpdate;
                m_eventDataCopy.StartIndex = eventArg.StartIndex;
                m_eventDataCopy.StopIndex = eventArg.StopIndex;
                m_eventDataCopy.StorageType = eventArg.StorageType;
                m_eventDataCopy.Successful = eventArg.Successful;

                UpdateCompleteData(m_eventDataCopy);
            }

            if (DataResultsAvailable != null)
            {
                DataResultsAvailable(this, EventArgs.Empty); //Raise the event
            }
        
            m_loadingBlock.Set();
        }

        /// <summary>
        /// Takes object so it fits the WaitCallback built in the constructor. Unsuccessful or empty
        /// results change nothing.
        /// </summary>
        public void UpdateCompleteData(object e)
        {
            bool success = false;
            long startIndex = -1;
            long stopIndex = -1;
            long logicAddress;

            RemoteStorageEventArgs eventArgs = (e != null) ? e as RemoteStorageEventArgs : null;

            eventArgs = (eventArgs == EventArgs.Empty) ? null : eventArgs;

            if(eventArgs != null)
            {
                success = eventArgs.Successful;
                if (success == true)
                {
                    int storageIndex = ConvertStorageTypeToIndex(eventArgs.StorageType);

                    if (eventArgs.SingleUpdate)
                    {
                        if (m_debug.TraceVerbose)
                        {
                            Trace.WriteLineIf(m_debug.TraceVerbose, "UpdateComplete - SingleUpdate", m_name);
                        }

                        // Single result: marks just that offset as loaded when it is inside the
                        // table; out-of-range offsets are ignored.
                        logicAddress = eventArgs.SinglePlaybackIndex;

                        if (logicAddress > -1 && m_loadedIndexes[storageIndex] != null && logicAddress < m_loadedIndexes[storageIndex].Length)
                        {
                            m_loadedIndexes[storageIndex][logicAddress] = true;
                            return;
                        }
                    }
                    else
                    {
                        if (m_debug.TraceVerbose)
                        {
                            Trace.WriteLineIf(m_debug.TraceVerbose, "UpdateComplete - BlockUpdate", m_name);
                        }

                        startIndex = eventArgs.StartIndex;
                        stopIndex = eventArgs.StopIndex;

                        // Block result: the start follows the reported value, while the stop only
                        // ever grows here.
                        if (startIndex != GetLocalStartIndex(storageIndex))
                        {
                            SetLocalStartIndex(storageIndex, startIndex);
                        }

                        if (stopIndex > GetLocalStopIndex(storageIndex))
                        {
                            SetLocalStopIndex(storageIndex, stopIndex);
                        }

                        if (m_localStopIndex[storageIndex] < m_previousStopIndex[storageIndex])
                        {
                            AssertUtil.DebugAssert(m_name, false, "The stopIndex is less than previous value");
                        }

                        // Offsets from the reported start up to the lower of the stop and the
                        // table length are marked; e.g. start 100, stop 350 and table length 300
                        // mark 100 through 299.
                        long loopBound = (long)Math.Min(GetLocalStopIndex(storageIndex), m_loadedIndexes[storageIndex].Length);

                        for (long regionIndex = startIndex; regionIndex < loopBound; regionIndex++)
                        {
                            m_loadedIndexes[storageIndex][regionIndex] = true;
                        }

                        if (m_debug.TraceVerbose)
                        {
                            Trace.WriteLine("UpdateComplete - StartIndex: " + m_localStartIndex[storageIndex].ToString() + " StopIndex: " + m_localStopIndex[storageIndex].ToString(), m_name);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Resets every storage to an empty span of -1..-1 and a cleared loaded-offset table of its
        /// configured size; the lock keeps this from interleaving with a range check or a load.
        /// </summary>
        public void Clear()
        {
            if (m_debug.TraceVerbose)
            {
                Trace.WriteLineIf(m_debug.TraceVerbose, "Clear", m_name);
            }

            lock (m_readDataLock)
            {
                for (int storageIndex = 0; storageIndex < m_loadedIndexes.Length; storageIndex++)
                {
                    SetLocalStartIndex(storageIndex, -1);
                    SetLocalStopIndex(storageIndex, -1);
                    InitializePausedIndexTable(storageIndex, m_localStorageSize[storageIndex]); 
                }
            }
        }

 
        #region IDisposable Members

        /// <summary>
        /// Stops the access thread before closing the events that it and its callers wait on.
        /// </summary>
        public void Dispose()
        {
            StopDataAccess();
            m_loadingBlock.Close();
            m_loadRequestBlock.Close();
            m_buffersClearedEvent.Close();
        }

        #endregion

        /// <summary>
        /// The enum's numeric value is used directly as the per-storage array index.
        /// </summary>
        protected int ConvertStorageTypeToIndex(StoredGramType storageType)
        {
            return (int)storageType;
        }

        #endregion
    }
    #endregion
}
