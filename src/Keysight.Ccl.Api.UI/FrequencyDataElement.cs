namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a frequency in Hz.
    /// </summary>
    public class FrequencyDataElement : QuantityDataElement
    {
        public FrequencyDataElement(double value)
            : base(value)
        {
        }
    }
}
