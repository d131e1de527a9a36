namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a power in dBm.
    /// </summary>
    public class DbmDataElement : QuantityDataElement
    {
        public DbmDataElement(double value)
            : base(value)
        {
        }
    }
}
