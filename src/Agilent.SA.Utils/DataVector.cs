/*
 * Holds a fixed number of equal-length float scans in a ring buffer, dropping the oldest when
 * PushScan goes past capacity, plus a per-scan time array that is shifted instead of rotated.
 * Reads and writes take logical indexes (0 = oldest) that are mapped to ring slots through
 * m_firstScan. Scan IDs keep rising across drops and Scans resets, so ScanAtId can tell whether an
 * earlier scan is still held.
 */
using System;
using System.Collections.Generic;
using Keysight.NativeMemory.Arrays;

using Agilent.SA.SystemInternal;
using Agilent.SA.Types;

namespace Agilent.SA.Utils
{
    public class DataVector
    {
        #region Private data
        private const int NUM_DATA_SCANS = 300;
        private const int NUM_POINTS_PER_SCAN = 1001;
        private int m_allocCnt = 0;
        private int m_allocScans = 0;
        private int m_scan = 0;
        private int m_scans = 0;
        /// <summary>
        /// Ring slot holding logical scan 0; m_firstScanID is that scan's ID.
        /// </summary>
        private int m_firstScan = 0;
        private int m_firstScanID = 0;
        private int m_totalScans = 0;
        private float[][] m_dataScans;
        private double[] m_dataTimes;
        #endregion

        #region Constructor
        public DataVector()
        {
            this.Initialize();
            // AllocCount must be set before AllocScans, because the AllocScans setter sizes every
            // new slot from m_allocCnt.
            this.AllocCount = NUM_POINTS_PER_SCAN;
            this.AllocScans = NUM_DATA_SCANS;
        }

        public DataVector(int numMaxStoredScans, int numMaxPointsPerScan)
        {
            this.Initialize();
            this.AllocCount = numMaxPointsPerScan;
            this.AllocScans = numMaxStoredScans;
        }

        private void Initialize()
        {
            m_allocCnt = 0;
            m_allocScans = 0;
            m_scans = 0;
            m_scan = 0;
            m_firstScan = 0;
            m_firstScanID = 0;
        }
        #endregion

        #region Public Properties

        public int Scan
        {
            get { return m_scan; }
            set
            {
                m_scan = value;
                // Clamped to [0, m_scans - 1], which gives 0 when no scans are held; e.g. m_scans
                // = 5 and value 9 gives 4.
                if (m_scan > m_scans - 1)
                    m_scan = m_scans - 1;
                if (m_scan < 0)
                    m_scan = 0;
            }
        }

        public int Scans
        {
            get { return m_scans; }
            set
            {
                if (value > m_allocScans)
                    value = m_allocScans;
                if (value < 0)
                    value = 0;
                // Old IDs are retired, not reused: with m_firstScanID 10 and 3 scans, setting
                // Scans to 2 makes the first ID 13.
                m_firstScanID += m_scans;
                m_scans = value;
                m_firstScan = 0;
                m_scan = 0;
            }
        }

        public Array DataAtScan(int iScan)
        {
            if (iScan > m_scans - 1)
                iScan = m_scans - 1;
            if (iScan < 0)
                iScan = 0;
            if (m_allocScans <= 0 || m_dataScans == null)
                return null;

            // Maps a logical index to a ring slot: with 300 slots and m_firstScan 298, logical
            // scan 5 is slot 303 % 300 = 3.
            int scanIndex = (m_firstScan + iScan) % m_allocScans;
            return m_dataScans[scanIndex];

        }

        public Array DataAtScan2(int iScan)
        {
            // Indexes the ring slot directly, with no clamping or mapping from logical order.
            return m_dataScans[iScan];
        }

        public void AddScan(DoubleArray array, int iScan)
        {
            // Convert library data to virtual instrument data, because we no longer directly publish to data dictionary
            int indexAtIScan = (iScan < 0) ? 0 : (m_firstScan + iScan) % m_allocScans;
            // A negative iScan writes to slot 0, not to the oldest scan's slot; the copy covers
            // the slot's full length.
            array.CopyTo(m_dataScans[indexAtIScan], 0, 0, m_dataScans[indexAtIScan].Length);
        }

        public void AddScan(double[] array, int iScan, int sizeOfArray)
        {
            // Convert library data to virtual instrument data, because we no longer directly publish to data dictionary
            int indexAtIScan = (iScan < 0) ? 0 : (m_firstScan + iScan) % m_allocScans;
            int lengthToCopy = sizeOfArray > m_dataScans[indexAtIScan].Length ? m_dataScans[indexAtIScan].Length : sizeOfArray;
            for (int i = 0; i < lengthToCopy; i++) m_dataScans[indexAtIScan][i] = (float)array[i];
        }

        public int ScanId
        {
            get { return m_firstScanID + m_scan; }
        }

        public int ScanAtId(int iScanId)
        {
            // Inverse of ScanId: with m_firstScanID 100 and 300 scans held, ID 150 gives 50 and ID
            // 99 gives -1.
            int iScan = iScanId - m_firstScanID;
            if (iScan < 0 || iScan >= m_scans) 
                iScan = -1; // indicates the scan is not in memory 
            return iScan;
        }

        public int AllocScans
        {
            set
            {
                // At least one slot; any change allocates new arrays and so discards all stored
                // scans and times.
                if (value < 1)
                    value = 1;
                if (value == m_allocScans)
                    return;

                m_dataTimes = new double[value];
                m_dataScans = new float[value][];
                m_allocScans = value;

                for (int i = 0; i < m_dataScans.Length; i++)
                {
                    m_dataScans[i] = new float[m_allocCnt];
                }
            }
            get { return m_allocScans; }
        }

        public int AllocCount
        {
            set
            {
                if (value < 0)
                    value = 0;

                if (value == m_allocCnt)
                    return;

                // Only records the size; existing slots keep their old length until AllocScans
                // changes.
                m_allocCnt = value;
            }
            get { return m_allocCnt; }
        }

        public void ClearScans()
        {
            m_firstScanID = 0;
            m_firstScan = 0;
            m_scans = 0;
            m_scan = 0;
            m_totalScans = 0;
        }

        private void ShiftTimeAtScan()
        {
            // Shift the time base array down one
            if (m_allocScans < 1 || m_dataTimes == null)
                return;
            // m_dataTimes is indexed by logical position, so dropping the oldest scan moves every
            // time down one.
            for (int i = 0; i < m_allocScans - 1; i++)
            {
                m_dataTimes[i] = m_dataTimes[i+1];
            }
            m_dataTimes[m_allocScans - 1] = 0.0;
        }

        public int TotalScans
        {
            get { return m_totalScans; }
        }

        public void PushScan()
        {
            lock (this)
            {
                m_totalScans++;
            }

            if (m_allocScans <= 0)
                return;

            m_scans++;
            // When full, the oldest scan is dropped: with 3 slots and m_firstScan 0, m_firstScan
            // becomes 1 and newest logical scan 2 maps to slot (1 + 2) % 3 = 0, the dropped scan's
            // buffer.
            if (m_scans > m_allocScans)
            {
                m_scans = m_allocScans;
                m_firstScanID++;
                m_firstScan = (m_firstScan + 1) % m_allocScans;
                this.ShiftTimeAtScan();
            }
            m_scan = m_scans - 1;
        }

        public void SetTimeAtScan(double timeSec)
        {
            // Writes the newest scan's time; needs Scans >= 1, as index -1 throws.
            m_dataTimes[this.Scans - 1] = timeSec;
        }

        public double MarkerTimeQuery(int traceMarker)
        {
            // traceMarker is 1-based: with times 10.0, 9.5, 9.0 and marker 3 the result is 10.0 -
            // 9.0 = 1.0.
            if (Scans >= traceMarker)
                return m_dataTimes[0] - m_dataTimes[traceMarker - 1];
            else
                return double.NaN;
        }

        #endregion

    }

}
