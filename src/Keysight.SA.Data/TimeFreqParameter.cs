namespace Keysight.SA.Data
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A period held as a time or as a frequency (<see cref="InternalUnit"/>). It is shown in that unit with
    /// the unit's accuracy (a frequency with <see cref="FrequencyPrecision"/> significant digits when it has
    /// none), and read in either unit: a value in the other unit is taken as its reciprocal.
    /// </summary>
    [DesignerCategory("")]
    public class TimeFreqParameter : DoubleParameter, ITimeFreqParameter
    {
        private TimeFreqUnit m_InternalUnit;

        public TimeFreqParameter()
            : base(new SAQuantityDataElement { Unit = "S" }, "G")
        {
        }

        /// <summary>
        /// The unit the value is held in; SCPI takes that unit's suffix (S or HZ).
        /// </summary>
        public TimeFreqUnit InternalUnit
        {
            get { return m_InternalUnit; }
            set
            {
                m_InternalUnit = value;
                DataElement.Unit = value == TimeFreqUnit.Frequency ? "HZ" : "S";
            }
        }

        public Accuracy FrequencyAccuracy { get; set; }

        public int FrequencyPrecision { get; set; }

        public Accuracy TimeAccuracy { get; set; }

        public override string FormattedValue
        {
            get
            {
                SANumericUIAdapter adapter = FormattingUIAdapter;
                string format = adapter.FormatString;
                if (InternalUnit == TimeFreqUnit.Frequency)
                {
                    adapter.FormatString = FrequencyAccuracy != null ? "F" + FrequencyAccuracy.Digits
                        : FrequencyPrecision > 0 ? "G" + FrequencyPrecision.ToString(CultureInfo.InvariantCulture) : format;
                }
                else if (TimeAccuracy != null)
                {
                    adapter.FormatString = "F" + TimeAccuracy.Digits;
                }
                string text = InternalUnit == TimeFreqUnit.Frequency ? adapter.Format(Value, "Hz", 1, 1e12) : adapter.Format(Value, "s", 1e-12, 1);
                adapter.FormatString = format;
                return text + FormattedValueSuffix;
            }
        }

        /// <summary>
        /// Reads a time (20 ms) or a frequency (50 Hz); a number alone is in the internal unit.
        /// </summary>
        public override void Parse(string parseString)
        {
            string text = parseString.Trim();
            bool isFrequency = text.EndsWith("Hz", StringComparison.OrdinalIgnoreCase);
            bool isTime = !isFrequency && text.EndsWith("s", StringComparison.OrdinalIgnoreCase);
            double value = (double)ParsingUIAdapter.Parse(text, typeof(double), isFrequency ? "Hz" : "s");
            if ((isFrequency && InternalUnit == TimeFreqUnit.Time) || (isTime && InternalUnit == TimeFreqUnit.Frequency))
            {
                value = 1 / value;
            }
            Value = value;
        }
    }
}
