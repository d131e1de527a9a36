namespace Keysight.SA.Data
{
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// A double parameter of a frequency in Hz, shown with the prefix that suits it (1.5 GHz) and read
    /// with or without one. <see cref="Precision"/> sets the significant digits shown.
    /// </summary>
    [DesignerCategory("")]
    public class FrequencyParameter : DoubleParameter, IFrequencyParameter
    {
        private int m_Precision;

        public FrequencyParameter()
            : base(new SAQuantityDataElement { Unit = "HZ" }, "G")
        {
        }

        public int Precision
        {
            get { return m_Precision; }
            set
            {
                base.FormatString = "G" + value.ToString(CultureInfo.InvariantCulture);
                m_Precision = value;
            }
        }

        public override string FormattedValue
        {
            get { return FormattingUIAdapter.Format(Value, "Hz", 1, 1e12) + FormattedValueSuffix; }
        }

        public override void Parse(string parseString)
        {
            Value = (double)ParsingUIAdapter.Parse(parseString, typeof(double), "Hz");
        }
    }
}
