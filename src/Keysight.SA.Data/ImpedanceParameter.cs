namespace Keysight.SA.Data
{
    using System.ComponentModel;

    /// <summary>
    /// A double parameter of an impedance in ohms; 50 ohms unless set.
    /// </summary>
    [DesignerCategory("")]
    public class ImpedanceParameter : DoubleParameter, IImpedanceParameter
    {
        public ImpedanceParameter()
            : base(new SAQuantityDataElement { Unit = "OHM" }, "G")
        {
            DefaultValue = 50.0;
            Value = DefaultValue;
        }

        public override string FormattedValue
        {
            get { return FormattingUIAdapter.Format(Value, "\u03a9", 1, 1e6) + FormattedValueSuffix; }
        }
    }
}
