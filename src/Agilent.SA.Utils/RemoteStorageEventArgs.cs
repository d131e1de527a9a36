using System;
using System.Linq;
using Agilent.SA.Utils;
using Agilent.SA.Types;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Used to remember how sequential remote storage intervals are satisifed in the event that there is more
    /// data available from signal processing than we have to fill a memory.
    /// </summary>
    public class RemoteStorageEventArgs : EventArgs
    {

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RemoteStorageEventArgs()
        {
        }

        /// <summary>
        /// Identifies if the read process was successful
        /// </summary>
        public bool Successful { get { return m_successful; } set { m_successful = value; } }

        /// <summary>
        /// False until set, so args that nobody filled in read as a failed read.
        /// </summary>
        private bool m_successful = false;

        /// <summary>
        /// Identifies is the read is in a single update state.
        /// </summary>
        public bool SingleUpdate { get { return m_singleUpdate; } set { m_singleUpdate = value; } }
        private bool m_singleUpdate = false;

        /// <summary>
        /// The sample index of the start of the pre-trigger data.
        /// </summary>
        public long StartIndex { get { return m_startIndex; } set { m_startIndex = value; } }
        /// <summary>
        /// -1 marks an index that was never assigned, which keeps it apart from sample 0.
        /// </summary>
        private long m_startIndex = -1;

        /// <summary>
        /// The sample index of the end of the post-trigger data
        /// </summary>
        public long StopIndex { get { return m_stopIndex; } set { m_stopIndex = value; } }
        private long m_stopIndex = -1;

        /// <summary>
        /// The sample index for single record play data
        /// </summary>
        public long SinglePlaybackIndex { get { return m_singlePlaybackIndex; } set { m_singlePlaybackIndex = value; } }
        private long m_singlePlaybackIndex = -1;

        /// <summary>
        /// The storage type being read back
        /// </summary>
        public StoredGramType StorageType { get { return _storageType; } set { _storageType = value; } }
        private StoredGramType _storageType;
    }
    /// <summary>
    /// Used by DataManager and SignalProcessingManager to manage who is loading data to and from storage
    /// </summary>
    public class LoadDataFromStorage
    {
        /// <summary>
        /// Default contructor.
        /// </summary>
        public LoadDataFromStorage()
        {
            // Created unsignaled, so WaitForData blocks until TransactionComplete is first called.
            m_dataTransActionComplete = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Signal that the storage transfer has been completed.
        /// </summary>
        public void TransactionComplete()
        {
            // A ManualResetEvent stays signaled, and this class never resets it. After one call
            // every later WaitForData returns at once, so one instance serves one transfer.
            m_dataTransActionComplete.Set();
        }

        /// <summary>
        /// Wait until data is loaded into storage.
        /// </summary>
        public void WaitForData()
        {
            // Waits with no timeout. Setting AbortRequest does not signal the event, so only
            // TransactionComplete releases this wait.
            m_dataTransActionComplete.WaitOne();
        }

        /// <summary>
        /// The sample index of the start of the trace exported to storage.
        /// </summary>
        public long StartIndex { get { return m_startIndex; } set { m_startIndex = value; } }
        /// <summary>
        /// These indexes default to 0, not -1 as in RemoteStorageEventArgs, so a 0 here does not
        /// show whether it was assigned.
        /// </summary>
        private long m_startIndex;

        /// <summary>
        /// The sample index of the end of the trace exported to storage.
        /// </summary>
        public long StopIndex { get { return m_stopIndex; } set { m_stopIndex = value; } }
        private long m_stopIndex;

        /// <summary>
        /// Whether or not this load request is for a single update.
        /// </summary>
        public bool SingleLoadRequest{ get { return m_singleLoadRequest; } set { m_singleLoadRequest = value; } }
        private bool m_singleLoadRequest;

        /// <summary>
        /// Whether or not this load requst should be aborted.
        /// </summary>
        public bool AbortRequest{ get { return m_abortRequest; } set { m_abortRequest = value; } }
        private bool m_abortRequest;

        /// <summary>
        /// The storage type to be loaded.
        /// </summary>
        public StoredGramType StorageType { get { return _storageType; } set { _storageType = value; } }
        private StoredGramType _storageType;

        private System.Threading.ManualResetEvent m_dataTransActionComplete;
    }
}
