namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a temperature.
    /// </summary>
    public class TemperatureDataElement : QuantityDataElement
    {
        public TemperatureDataElement(double value)
            : base(value)
        {
        }
    }
}
