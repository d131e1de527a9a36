/*
 * Drives RemoteStorage against a fake store that records each load and then completes it from a
 * thread-pool thread through ReadComplete. The tests check which block and single loads the
 * storage asks for as requests fall outside its local window. They also check that it asks from
 * its own named worker thread and raises a result event per completed load, and that neither an
 * abort nor a storage built without remote access loads anything.
 */
using System.Collections.Generic;
using System.Threading;
using Agilent.SA.Types;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class RemoteStorageTests
    {
        // a remote store that answers each load request from another thread, as the signal processing does
        private sealed class Store
        {
            public readonly List<string> Loads = new List<string>();
            public readonly List<string> Threads = new List<string>();
            /// <summary>
            /// Set by NewStorage before any load, so Complete can report back to the storage that
            /// asked.
            /// </summary>
            public RemoteStorage Storage;

            public long LoadBlock(long start, long stop, StoredGramType type)
            {
                Record("block " + start + ".." + stop);
                Complete(new RemoteStorageEventArgs { Successful = true, StartIndex = start, StopIndex = stop, StorageType = type });
                // The count of records loaded: stop minus start.
                return stop - start;
            }

            public long LoadSingle(long offset, StoredGramType type)
            {
                Record("single " + offset);
                Complete(new RemoteStorageEventArgs { Successful = true, SingleUpdate = true, SinglePlaybackIndex = offset, StorageType = type });
                return 1;
            }

            private void Record(string load)
            {
                // The lock keeps a load and its thread name together in the two lists when loads
                // are recorded from another thread.
                lock (Loads)
                {
                    Loads.Add(load);
                    Threads.Add(Thread.CurrentThread.Name);
                }
            }

            private void Complete(RemoteStorageEventArgs args)
            {
                ThreadPool.QueueUserWorkItem(_ => Storage.ReadComplete(this, args));
            }
        }

        private static RemoteStorage NewStorage(Store store, bool access)
        {
            // one storage of 100 records, loaded 10 at a time with a 50% trigger offset
            RemoteStorage storage = new RemoteStorage(new[] { access }, 1, 100, 10, 0.5);
            store.Storage = storage;
            // The local store holds all 100 records of storage 0, and Clear empties it before the
            // delegates are set.
            storage.SetLocalStorageSize(0, 100);
            storage.Clear();
            storage.SetLoadDataDelegate(store.LoadBlock);
            storage.SetLoadSingleDataDelegate(store.LoadSingle);
            // Access starts only after both load delegates are in place, and remote access is
            // switched on last.
            storage.StartDataAccess();
            storage.AccessRemoteStorage = true;
            return storage;
        }

        [Fact]
        public void LoadsPagesOnItsWorkerThreadAndReportsTheResults()
        {
            Store store = new Store();
            int results = 0;
            using (RemoteStorage storage = NewStorage(store, true))
            {
                storage.DataResultsAvailable += (s, e) => Interlocked.Increment(ref results);

                // beyond the loaded window: a block up to the stop plus the trigger offset
                storage.GetDataAtOffsets(0, 20, false, false, StoredGramType.UNDEFINED);
                // The window now runs from 0 to 25, five records past the requested stop of 20.
                Assert.Equal(25, storage.GetLocalStopIndex(0));
                Assert.Equal(0, storage.GetLocalStartIndex(0));

                // inside the window: nothing to load
                storage.GetDataAtOffsets(5, 20, false, false, StoredGramType.UNDEFINED);

                // one record past the window
                storage.GetSingleDataAtOffset(31, StoredGramType.UNDEFINED);
            }

            // There are only two loads: the second block request lay inside the window, and the
            // single request for 31 was loaded as offset 30.
            Assert.Equal(new[] { "block 0..25", "single 30" }, store.Loads);
            Assert.All(store.Threads, name => Assert.Equal("Remote Storage Access Thread", name));
            // There is one result per completed load, counted with Interlocked because
            // ReadComplete runs on thread-pool threads.
            Assert.Equal(2, results);
        }

        [Fact]
        public void AbortClearsTheRequestsAndStopsRemoteAccess()
        {
            Store store = new Store();
            using (RemoteStorage storage = NewStorage(store, true))
            {
                storage.ClearStorageRequestBuffer();
                storage.WaitForStorageRequestBufferToClear();

                // remote access ended with the abort: a request past the window loads nothing
                storage.GetDataAtOffsets(0, 20, false, false, StoredGramType.UNDEFINED);
            }

            Assert.Empty(store.Loads);
        }

        [Fact]
        public void StorageWithoutRemoteAccessNeverLoads()
        {
            Store store = new Store();
            using (RemoteStorage storage = NewStorage(store, false))
            {
                storage.GetDataAtOffsets(0, 20, false, false, StoredGramType.UNDEFINED);
                // No load ran, so the local stop index stays at -1.
                Assert.Equal(-1, storage.GetLocalStopIndex(0));
            }

            Assert.Empty(store.Loads);
        }
    }
}
