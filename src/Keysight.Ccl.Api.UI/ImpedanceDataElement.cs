namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of an impedance in ohms.
    /// </summary>
    public class ImpedanceDataElement : QuantityDataElement
    {
        public ImpedanceDataElement(double value)
            : base(value)
        {
        }
    }
}
