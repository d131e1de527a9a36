/*
 * Holds start and stop frequency, point counts, sweep and scan times, log-step settings, an on/off
 * flag and a range number as independent get/set properties, with no validation and no values
 * derived from one another.
 */
namespace Agilent.SA.Utils
{
    public class AmpcorGroupParams
    {
        private double _startFreq;
        private double _stopFreq;
        private int _points;
        private double _sweepTime;
        /// <summary>
        /// Scan time and scan points are kept apart from sweep time and points, and no member here
        /// computes one pair from the other.
        /// </summary>
        private double _scanTime;        
        private int _scanPoints;
        private double _logPercent;
        private bool _isLogStepped;
        private bool _isAmpCorOn;
        private int _ampcorGroupRangeNum;

        public double StartFreq
        {
            get { return _startFreq; }
            set { _startFreq = value; }
        }

        public double StopFreq
        {
            get { return _stopFreq; }
            set { _stopFreq = value; }
        }

        public int Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public double SweepTime
        {
            get { return _sweepTime; }
            set { _sweepTime = value; }
        }

        public int ScanPoints
        {
            get { return _scanPoints; }
            set { _scanPoints = value; }
        }

        public double ScanTime
        {
            get { return _scanTime; }
            set { _scanTime = value; }
        }

        public double LogPercent
        {
            get { return _logPercent; }
            set { _logPercent = value; }
        }

        public bool IsLogStepped
        {
            get { return _isLogStepped; }
            set { _isLogStepped = value; }
        }

        public bool IsAmpCorOn
        {
            get { return _isAmpCorOn; }
            set { _isAmpCorOn = value; }
        }

        /// <summary>
        /// Stores whatever number the caller sets; nothing here checks it against any list of
        /// ranges.
        /// </summary>
        public int AmpcorGroupRangeNum
        {
            get { return _ampcorGroupRangeNum; }
            set { _ampcorGroupRangeNum = value; }
        }
    }
}
