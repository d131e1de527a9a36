namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a time in seconds, as the earlier user interface kept it.
    /// </summary>
    public class LegacyTimeDataElement : QuantityDataElement
    {
        public LegacyTimeDataElement(double value)
            : base(value)
        {
        }
    }
}
