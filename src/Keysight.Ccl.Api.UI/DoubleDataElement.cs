namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a real number.
    /// </summary>
    public class DoubleDataElement : DataElement
    {
        public DoubleDataElement(double value)
            : base(value)
        {
        }

        public new double Value
        {
            get { return (double)base.Value; }
            set { base.Value = value; }
        }
    }
}
