using System;
using System.Threading;
using Keysight.NativeMemory.Arrays;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// RingArray has the Atom storage concept (slot, array), but it is generic and can be used for time storage.
    /// </summary>
    public class RingArray<T>
    {
        private bool filledToCapacity;
        private int  ringSize;
        private int m_maxRingSize;
        private int  referenceIndex;
        private int  itemsStored;
        private T[] ring;
            
        public int RingSize
        {
            get 
            {
                return ringSize;
            }
            set 
            {
                // Values above the backing length are clamped; the backing array is never
                // reallocated here.
                if(value > m_maxRingSize)
                {
                    ringSize = m_maxRingSize;
                }
                else
                {
                    ringSize = value;
                }
            }
        }
        
        public int MaxRingSize
        {
            get { return m_maxRingSize; }
        }

        public int NumOfItemsStored
        {
            get { return itemsStored; }
        }
        
        public int ReferenceIndex
        {
            get { return referenceIndex; }
        }
        /// <summary>
        /// Use to construct a RingArray
        /// </summary>
        /// <param name="sizeOfRing">backing storage big enough to hold this many</param>
        public RingArray( int sizeOfRing )
        {
             ringSize = sizeOfRing;
            // The backing length fixes MaxRingSize for the life of the object.
            ring = new T[sizeOfRing];
            m_maxRingSize = ring.Length;
            this.Clear();
        }

        public virtual void Clear()
        {
            // Stored items stay in the ring. Only the count and reference are reset, so slot
            // contents survive a Clear.
            referenceIndex = 0;
            filledToCapacity = false;
            itemsStored = 0;
        }

        public T this[int index]
        {
            get {return ring[actualIndex(index)];}
            set {   ring[actualIndex(index)] = value; }
        }

        /// <summary>
        /// Bypasses the reference mapping and RingSize. The index is a raw slot from 0 to
        /// MaxRingSize-1.
        /// </summary>
        public T getValueAtActualIndex(int index)
        {
            return ring[index];
        }

        public void setValueAtActualIndex(int index, T theObject)
        {
            ring[index] = theObject;
        }
        
         public virtual void insert(T newObject)
        {
            // referenceIndex always names the slot written next, which holds the oldest item once
            // the ring is full.
            ring[referenceIndex] = newObject;
            incrementReference(true);
        }

        /// <summary>
        /// actual index of the object you are referencing
        /// </summary>
        /// <param name="index">position relative to reference</param>
        /// <returns>actual position in ring array</returns>
        public virtual int actualIndex(int index)
        {
            // Maps a position relative to the reference onto a slot. Position 0 is the slot insert
            // writes next, which holds the oldest item once the ring is full. Position 1 is the
            // newest item and position 2 the one before it. Example: with ringSize 5 and
            // referenceIndex 2, position 0 gives 7 % 5 = 2, position 1 gives slot 1 and position 3
            // gives slot 4.
            int theIndex = ringSize - index + referenceIndex;
            // Positions beyond ringSize plus referenceIndex go negative and land on slot 0 instead
            // of wrapping. With ringSize 5 and referenceIndex 2, position 8 gives slot 0.
            theIndex = (theIndex < 0 ?  0 : theIndex);  // < 0 because query for zero should return zero
            return theIndex % ringSize;
        }

        /// <summary>
        /// position relative to reference for an actual array index
        /// </summary>
        public virtual int accessIndex(int actualRingIndex)
        {
            // For values below ringSize the position-to-slot map is its own inverse, so the same
            // formula turns a slot back into a position. Example: with ringSize 5 and
            // referenceIndex 2, slot 4 gives position 3, and actualIndex(3) gives slot 4.
            int theActualIndex = ringSize - actualRingIndex + referenceIndex;
            theActualIndex = (theActualIndex < 0 ?  0 : theActualIndex);  // < 0 because query for zero should return zero
            return theActualIndex % ringSize;
        }

       
         public virtual void incrementReference(bool rotateReference)
        {
            // Items are counted only until the ring first fills; after that itemsStored stays at
            // ringSize.
            if( !filledToCapacity )
            {
                ++itemsStored;
                if( itemsStored == ringSize )
                {
                    filledToCapacity = true;
                }
            }
            // With false only the count changes, which suits writes into an existing slot.
            if(rotateReference)
            {
                // y = (y + 1) % n
                referenceIndex = (++referenceIndex) % ringSize;
            }
        }
    }

    /// <summary>
    /// Fixed size storage of NativeArrays intended for use by traces.  
    /// If the fixed size is to be changed during a sweep then the RingArray with full backing store should be used. 
    /// RingSize lets you adjust the number of items to be stored so that you can address them.
    /// </summary>
    public class RingArrayStorage
    {
        #region Members

        /// <summary>
        /// Null until InitializeStorage gets a positive count.
        /// </summary>
        private RingArray<DoubleArray> m_YAmpArrays;
        // Array of start frequencies corresponding to the start frequency for the data stored in the yAmpArrays.
        private double[] m_startTimeForSlot; 
        private double[] m_stopTimeForSlot; 

        /// <summary>
        /// Counts published stores not yet consumed. DecrementDataToRead stops at zero.
        /// </summary>
        private int m_dataToRead; // for dataReadyCondForDisplay processing.
        
        private bool m_storageInitialized;
        private object m_syncRoot;
        #endregion

        #region Properties
        public int DataToRead
        {
            get { return m_dataToRead; }

        }
        public bool StorageInitialized
        {
            get { return m_storageInitialized; }
        }
        public int RingSize
        {
            get
            {
                int storedSize = 0;
                if (m_YAmpArrays != null)
                {
                    storedSize = m_YAmpArrays.RingSize;
                }
                return storedSize;
            }
        }
        public int NumOfItemsStored
        {
            get
            {
                int storedSize = 0;
                if (m_YAmpArrays != null)
                {
                    storedSize = m_YAmpArrays.NumOfItemsStored;
                }
                return storedSize;
            }
        }
        #endregion

        public event EventHandler ClearedTraceHistory;

        #region Initializers
        /// <summary>
        /// Clear and ClearAndDefault lock on syncRoot, so it must not be null.
        /// </summary>
        public RingArrayStorage(object syncRoot)
        {
            m_syncRoot = syncRoot;
        }


        /// <summary>
        /// This function is invisible to clients who want to get data to display.  
        /// It is used to initialize the storage for the data.
        /// </summary>
        /// <param name="numberOfArrays">The number of NativeArrays to hold the data.</param>
        /// <param name="widthOfArrays">The width of the NativeArrays to hold the data.</param>
        public void InitializeStorage(Int32 numberOfArrays, Int32 widthOfArrays)
        {
            if(numberOfArrays > 0)
            {   
                if((m_YAmpArrays != null) && (numberOfArrays <= m_YAmpArrays.MaxRingSize))
                {// If the data has already been initialized, but we need to resize down.
                    // Any slot stands for all of them, because every slot is allocated, resized
                    // and released together. Arrays at least as wide as requested are kept, and
                    // their Length stays the old width.
                    if((m_YAmpArrays[0] == null) || (widthOfArrays > m_YAmpArrays[0].Length))
                    {// If the new data we are storing is going to be bigger then the array elements
                        // we are going to delete the storage and allocate again.  Otherwise we will just
                        // use the old storage.
                        DeallocateStorage();
                    }
                    m_YAmpArrays.RingSize = numberOfArrays;                
                    // Clear resets the reference to 0 and raises ClearedTraceHistory before any
                    // reallocation.
                    this.Clear();
                    // After DeallocateStorage the slots are null and AllocateStorage fills them.
                    // If the kept arrays are non-empty, neither branch allocates.
                    ReallocateStorage(widthOfArrays);
                }
                else
                {// If the data has not been initialized, or the size of numberOfArarys is going greater.
                    if(m_YAmpArrays != null)
                    {// Deallocate old storage space if this is an update.
                        DeallocateStorage();
                    }

                    // The time arrays are sized with the ring, so their length equals MaxRingSize.
                    m_YAmpArrays = new RingArray<DoubleArray>(numberOfArrays);
                    m_startTimeForSlot = new double[numberOfArrays];
                    m_stopTimeForSlot = new double[numberOfArrays];
                    this.Clear();
                    AllocateStorage(widthOfArrays);

                }  
                m_storageInitialized = true;              
            }
            else
            {// Let the memory go.
                // A count of zero or less releases the arrays and drops the ring, and
                // StorageInitialized becomes false.
                if(m_YAmpArrays != null)
                {
                    DeallocateStorage();
                    m_YAmpArrays = null;
                }
                m_storageInitialized = false;
            }
        }

        public void AllocateStorage(Int32 widthOfArrays)
        {
            // Does nothing when slot arrays already exist. Only a ring whose slots are null gets
            // new arrays of the given width.
            if((m_YAmpArrays != null) && (m_YAmpArrays.RingSize > 0) && (m_YAmpArrays[0] == null))
            { // If the data has already been initialized, must temporarily change the ringsize to add arrays
                Int32 savedRingSize = m_YAmpArrays.RingSize;
                m_YAmpArrays.RingSize = m_YAmpArrays.MaxRingSize;
                for(Int32 i=0;i<m_YAmpArrays.MaxRingSize;i++)
                {
                   m_YAmpArrays.setValueAtActualIndex(i, new DoubleArray(widthOfArrays));
                }
                m_YAmpArrays.RingSize = savedRingSize;
            }
        }

        public void ReallocateStorage(Int32 width)
        {
            // Zero-length arrays are resized in place. Any other state falls through to
            // AllocateStorage, which only fills null slots.
            if((m_YAmpArrays != null) && (m_YAmpArrays[0] != null) && (m_YAmpArrays[0].Length == 0))
            { // If the data has already been initialized, but memory has not been allocated.
                Int32 savedRingSize = m_YAmpArrays.RingSize;
                // Widened so the loop reaches every slot, as in DeallocateStorage.
                m_YAmpArrays.RingSize = m_YAmpArrays.MaxRingSize;
                for(Int32 i=0;i<m_YAmpArrays.MaxRingSize;i++)
                {
                    m_YAmpArrays[i].Resize(width);
                }
                m_YAmpArrays.RingSize = savedRingSize;
            }
            else
            {// Else we need to initialize all of the memory all over again
                AllocateStorage(width);
            }
        }

        public void DeallocateStorage()
        {
            // Only non-empty arrays are disposed; zero-length arrays stay in their slots.
            // Afterwards each slot is null, which AllocateStorage checks for.
            if((m_YAmpArrays != null) && (m_YAmpArrays[0] != null) && (m_YAmpArrays[0].Length > 0))
            { // If the arrays are already allocated, we should deallocate the storage and set to null
                Int32 savedRingSize = m_YAmpArrays.RingSize;
                // The indexer folds positions modulo RingSize, so RingSize is widened to
                // MaxRingSize for the loop. Positions 0 to MaxRingSize-1 then reach every slot
                // exactly once. The saved size is restored afterwards.
                m_YAmpArrays.RingSize = m_YAmpArrays.MaxRingSize;
                for(Int32 i=0;i<m_YAmpArrays.MaxRingSize;i++)
                {
                    m_YAmpArrays[i].Dispose();
                    m_YAmpArrays[i] = null;
                }
                m_YAmpArrays.RingSize = savedRingSize;
            }
        }
        #endregion // Initializer

        public void StoreNextArray(Int32 indexOffset, double[] arrayToStore, Int32 sizeOfData, 
            double slotValue, Int32 slotIndex, bool publishUpdate, bool inPlace, bool overWrite)
        {
            if (m_YAmpArrays != null)
            {
                int theIndex;
                // In place writes the given relative position and leaves the reference where it
                // is. Otherwise position 0 is written, which is the next slot and the oldest once
                // full, and the reference then advances.
                if (inPlace)
                {
                    theIndex = slotIndex;
                }
                else
                {
                    theIndex = 0;
                }
                CopyFrom(m_YAmpArrays[theIndex], arrayToStore, indexOffset, 0, sizeOfData);
                // The start time is stored by actual slot, so it stays paired with the data when
                // the reference later moves.
                m_startTimeForSlot[m_YAmpArrays.actualIndex(theIndex)] = slotValue;
                // With overWrite neither the count nor the reference changes, so the next store
                // writes the same slot again.
                if (!overWrite)
                {
                    m_YAmpArrays.incrementReference(!inPlace);
                }

               
                if(publishUpdate)
                {
                    m_dataToRead++;
                }
            }
        }

        private static void CopyFrom(DoubleArray dest, double[] src, int srcIndex, int destIndex, int length)
        {
            int i = srcIndex;
            // Copies elements from src starting at srcIndex, so src must hold srcIndex + length
            // elements. The loop bound is absolute, so length counts elements only when destIndex
            // is 0, as StoreNextArray passes.
            for (int j = destIndex; j < length; j++)
            {
                dest[j] = src[i];
                i++;
            }
        }

        #region Data trigger for display
        // This section is for data renderer who need triggering.
        public void AddDataToRead(int amountOfData)
        {
            m_dataToRead += amountOfData;
        }

        public void DecrementDataToRead()
        {
            if (m_dataToRead > 0)
            {
                m_dataToRead--;
            }
        }

        public void ResetDataToRead()
        {
            m_dataToRead = 0;
        }
        #endregion

        public void Clear()
        {
            // Lock the syncobject once
            if (m_YAmpArrays != null)
            {
                // The reset runs under the shared sync root. The event below is raised after the
                // lock is released, and only when storage exists.
                lock (m_syncRoot)
                {
                    int savedRingSize = m_YAmpArrays.RingSize;
                    m_YAmpArrays.RingSize = m_YAmpArrays.MaxRingSize;
                    m_YAmpArrays.Clear();
                    ResetDataToRead();
                    m_YAmpArrays.RingSize = savedRingSize;
                }

                if(this.ClearedTraceHistory != null)
                {
                    ClearedTraceHistory(this, EventArgs.Empty);
                }
            }
        }

        public void ClearAndDefault(int lengthToDefault, double defaultValue, double defaultTime)
        {
            if (m_YAmpArrays != null)
            {
                ClearAndDefault(m_YAmpArrays.MaxRingSize, lengthToDefault, defaultValue, defaultTime);
            }
        }

        public void ClearAndDefault(Int32 depthToClear, Int32 lengthToDefault, Double defaultValue, Double defaultTime)
        {
            lock (m_syncRoot)
            {
                if (m_YAmpArrays != null)
                {
                    Int32 savedRingSize = m_YAmpArrays.RingSize;
                    Int32 theLength = 0;
                    double theDefaultValue = defaultValue;
                    double theDefaultTime = defaultTime;

                    // Widened so relative positions up to MaxRingSize-1 each reach a distinct
                    // slot.
                    m_YAmpArrays.RingSize = m_YAmpArrays.MaxRingSize;

                    if (m_YAmpArrays.MaxRingSize > 0 && m_YAmpArrays[0] != null)
                    {
                        // Only the first lengthToDefault elements are defaulted, capped at the
                        // stored width. Width 1001 and lengthToDefault 2000 give 1001.
                        theLength = (m_YAmpArrays[0].Length < lengthToDefault) ? m_YAmpArrays[0].Length : lengthToDefault;
                    }

                    // Depths above MaxRingSize are clamped to it.
                    Int32 theDepth = (depthToClear < m_YAmpArrays.MaxRingSize) ? depthToClear : m_YAmpArrays.MaxRingSize;

                    // Each iteration touches only its own slot, so the parallel writes do not
                    // overlap. Data is addressed by relative position, times by actual slot.
                    System.Threading.Tasks.Parallel.For(
                        0,
                        theDepth,
                        (theIndex) =>
                        {
                            m_startTimeForSlot[theIndex] = theDefaultTime;
                            m_stopTimeForSlot[theIndex] = theDefaultTime;

                            if (m_YAmpArrays[theIndex] != null)
                            {
                                DoubleArray value = m_YAmpArrays[theIndex];
                                for (Int32 i = 0; i < theLength; i++)
                                {
                                    value[i] = theDefaultValue;
                                }
                            }
                        });

                    // Slots past the depth only get their times reset; their data is left as is.
                    System.Threading.Tasks.Parallel.For(
                        theDepth,
                        m_YAmpArrays.MaxRingSize,
                        (theIndex) =>
                        {
                            m_startTimeForSlot[theIndex] = theDefaultTime;
                            m_stopTimeForSlot[theIndex] = theDefaultTime;
                        });

                    m_YAmpArrays.RingSize = savedRingSize;
                }
            }
            // Runs after the lock is released. It also runs when no storage exists, where it does
            // nothing.
            Clear();
        }
        #region Methods for MathRender DataRenderer use

        /// <summary>
        /// Returns 0 when no storage exists, the same value as a real slot 0.
        /// </summary>
        public int GetStoredArrayAccessIndex(int index)
        {
            int offset = 0;
            if (m_YAmpArrays != null)
            {
                offset = m_YAmpArrays.accessIndex(index);
            }

            return offset;
        }

        public int GetStoredArrayActualIndex(int index)
        {
            int offset = 0;
            if (m_YAmpArrays != null)
            {
                offset = m_YAmpArrays.actualIndex(index);
            }

            return offset;
        }

        /// <summary>
        /// Time arrays are indexed by actual slot, so the time slot is the actual index.
        /// </summary>
        public int GetTimeSlotIndex(int index)
        {
            return GetStoredArrayActualIndex(index);
        }


        public double GetStartArrayValueAtIndex(int index)
        {
            double theValue = double.NaN;
            
            if ((index >= 0) && (m_startTimeForSlot != null) && (index < m_startTimeForSlot.Length))
            {
                // The bounds check compares the relative position with the slot count before
                // mapping it to a slot. An out-of-range position or missing time array yields NaN.
                theValue = m_startTimeForSlot[GetStoredArrayActualIndex(index)];
            }

            return theValue;
        }

        public double GetStopArrayValueAtIndex(int index)
        {
            double theValue = Double.NaN;

            if ((index >= 0) && (m_stopTimeForSlot != null) && (index < m_stopTimeForSlot.Length))
            {
                theValue = m_stopTimeForSlot[GetStoredArrayActualIndex(index)];
            }

            return theValue;
        }

        public void SetStartArrayValueAtIndex(int index, double valueAtIndex)
        {
            if ((index >= 0) && (m_startTimeForSlot != null) && (index < m_startTimeForSlot.Length))
            {
                m_startTimeForSlot[GetStoredArrayActualIndex(index)] = valueAtIndex;
            }
        }

        public void SetStopArrayValueAtIndex(int index, double valueAtIndex)
        {
            if ((index >= 0) && (m_stopTimeForSlot != null) && (index < m_stopTimeForSlot.Length))
            {
                m_stopTimeForSlot[GetStoredArrayActualIndex(index)] = valueAtIndex;
            }
        }

        public void GetArrayFromIndex(int index, out DoubleArray theArray)
        {
            if (m_YAmpArrays != null)
            {
                theArray = m_YAmpArrays[index];
            }
            else
            {
                theArray = null;
            }
        }
        #endregion
        #region Methods for MarkerRender MarkerRunner DataRenderer use
        
        private double[] m_startTimePostIndexed;
        
        /// <summary>
        /// Requires storage to have been initialized with a positive count. Element i holds the
        /// start time for relative position i. The returned buffer is reused and overwritten by the
        /// next call, and is reallocated only when the slot count changes.
        /// </summary>
        public double[] GetStartArray()
        {
            if (m_startTimePostIndexed == null || m_startTimePostIndexed.Length != m_startTimeForSlot.Length)
            {
                m_startTimePostIndexed = new double[m_startTimeForSlot.Length];
            }
            for (int i = 0; i < m_startTimePostIndexed.Length; ++i)
            {
                m_startTimePostIndexed[i] = m_startTimeForSlot[GetStoredArrayActualIndex(i)];
            }
            return m_startTimePostIndexed;
        }
        #endregion
    }
}
