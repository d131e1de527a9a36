namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a real number in a physical unit.
    /// </summary>
    public class QuantityDataElement : DoubleDataElement
    {
        public QuantityDataElement(double value)
            : base(value)
        {
        }
    }
}
