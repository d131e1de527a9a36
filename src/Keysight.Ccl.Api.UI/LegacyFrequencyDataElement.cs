namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a frequency in Hz, as the earlier user interface kept it.
    /// </summary>
    public class LegacyFrequencyDataElement : QuantityDataElement
    {
        public LegacyFrequencyDataElement(double value)
            : base(value)
        {
        }
    }
}
