/*
 * Turns the elements of a generic array segment into display text, choosing the formatting rule
 * from a parameter type passed by the caller. The constructors wrap the array, and each one calls
 * InitParams, which builds one reusable parameter object per kind (frequency, amplitude, date, two
 * time-of-day variants, time). GetFormattedValue loads an element into the matching object under
 * DataObject.SyncRoot and reads its formatted text back. The FormatString and the per-element
 * AmplitudeUnit entries are set beforehand and are applied on every later call.
 */
using System;
using Agilent.Common.MemoryManager;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
namespace Keysight.SA.Data
{
    public class ColumnData<T> : SAListValue<T>
    {
        string _formatString;
        AntennaAmplitudeUnit[] _amptdUnit;
        IFrequencyParameter _fp = null;
        IAmplitudeParameter _ap = null;
        DateParameter _dp = null;
        ITimeOfDayParameter _tdfp = null;
        ITimeOfDayParameter _tdp = null;
        ITimeParameter _tp = null;
        IAmplitudeUnitParameter _aup = null;
        IImpedanceParameter _ip = null;
        public ColumnData(T[] array)
            : base(array)
        {
            InitParams();
        }

        public ColumnData(ArraySegmentEx<T> array)
            : base(array)
        {
            InitParams();
        }

        public ColumnData(T[] array, int offset, int length)
            : base(array, offset, length, null, null)
        {
            InitParams();
        }

        public ColumnData(T[] array, int offset, int length, object syncObject)
            : base(array, offset, length, syncObject, null)
        {
            InitParams();
        }

        /// <summary>
        /// The getter defers to the base class. The setter writes straight into RefArray, so index
        /// is relative to the segment start: with Offset 10, index 2 writes RefArray[12].
        /// </summary>
        new public T this[int index]
        {
            get { return base[index]; }
            set { RefArray[index + Offset] = value; }
        }
        /// <summary>
        /// Write-only. GetFormattedValue uses it only for frequency, amplitude and time; date and
        /// time-of-day output ignore it.
        /// </summary>
        public string FormatString
        {
            set
            {
                _formatString = value;
            }
        }
        /// <summary>
        /// Holds one unit per element, matched by index. Entries keep the enum's zero value until a
        /// caller sets them.
        /// </summary>
        public AntennaAmplitudeUnit[] AmplitudeUnit
        {
            get { return _amptdUnit; }
            set { _amptdUnit = value; }
        }
        void InitParams()
        {
            _fp = new FrequencyParameter();
            _ap = new AmplitudeParameter();
            _dp = new DateParameter();
            // DateParameter clamps years below its MinYear, and that minimum defaults to the
            // current year; lowering it to year 1 lets past dates display unchanged.
            _dp.MinYear = DateTime.MinValue.Year;
            // The two time-of-day formatters differ only in their second constructor argument;
            // GetFormattedValue picks between them with showFraction.
            _tdfp = new TimeOfDayParameter(false, true);
            _tdp = new TimeOfDayParameter(false, false);
            _tp = new TimeParameter();
            _aup = new AmplitudeUnitParameter();
            _ip = new ImpedanceParameter();
            int length = Length;
            // Sized from Length at construction, so indexes beyond the segment's length at that
            // moment have no unit entry.
            _amptdUnit = new AntennaAmplitudeUnit[length];
            _aup.Value = AntennaAmplitudeUnit.dBm;
            _ap.InternalUnit = AntennaAmplitudeUnit.dBm;
            // The amplitude formatter shares _ip, so the impedance value written just before
            // formatting is the one it uses.
            _ap.Impedance = _ip;
        }
        public string GetFormattedValue(Type paramType, int index, double impVal = 0, bool showFraction = false)
        {
            string ret = "";
            T val = RefArray[index + Offset];
            lock (DataObject.SyncRoot)
            {
                // A NaN element yields an empty string for every parameter type.
                double dblVal = Convert.ToDouble(val); // we can do this for all types
                if (double.IsNaN(dblVal)) return ret;
                // The first interface that paramType implements decides the format; a type
                // matching none of them returns "".
                if (typeof(IFrequencyParameter).IsAssignableFrom(paramType))
                {
                    _fp.Value = dblVal;
                    _fp.FormatString = _formatString;
                    ret = _fp.FormattedValue;
                }
                else if (typeof(IAmplitudeParameter).IsAssignableFrom(paramType))
                {
                    _ap.Value = dblVal;
                    _ap.FormatString = _formatString;
                    _aup.Value = _amptdUnit[index];
                    _ap.AmplitudeUnit = _aup;
                    _ip.Value = impVal;
                    ret = _ap.FormattedValue;
                }
                else if (typeof(DateParameter).IsAssignableFrom(paramType))
                {
                    // Elements formatted as dates are integers in YYYYMMDD form; 20240315 becomes
                    // "2024/03/15".
                    _dp.Value = Convert.ToInt32(val);
                    ret = _dp.FormattedString;
                }
                else if (typeof(ITimeOfDayParameter).IsAssignableFrom(paramType))
                {
                    if (showFraction)
                    {
                        _tdfp.Value = dblVal;
                        ret = _tdfp.FormattedString;
                    }
                    else
                    {
                        _tdp.Value = dblVal;
                        ret = _tdp.FormattedString;
                    }
                }
                else if (typeof(ITimeParameter).IsAssignableFrom(paramType))
                {
                    _tp.Value = dblVal;
                    _tp.FormatString = _formatString;
                    ret = _tp.FormattedValue;
                }
            }
            return ret;
        }
    }
}
