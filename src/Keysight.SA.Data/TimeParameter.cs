namespace Keysight.SA.Data
{
    using System.ComponentModel;

    /// <summary>
    /// A double parameter of a time in seconds, shown with the prefix that suits it (20 ms) and read
    /// with or without one.
    /// </summary>
    [DesignerCategory("")]
    public class TimeParameter : DoubleParameter, ITimeParameter
    {
        public TimeParameter()
            : base(new SAQuantityDataElement { Unit = "S" }, "G")
        {
        }

        public override string FormattedValue
        {
            get { return FormattingUIAdapter.Format(Value, "s", 1e-12, 1) + FormattedValueSuffix; }
        }

        public override void Parse(string parseString)
        {
            Value = (double)ParsingUIAdapter.Parse(parseString, typeof(double), "s");
        }
    }
}
