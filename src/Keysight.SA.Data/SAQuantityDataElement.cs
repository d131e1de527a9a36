namespace Keysight.SA.Data
{
    /// <summary>
    /// The data element of a double parameter of a physical quantity (frequency, time, amplitude, impedance).
    /// </summary>
    public class SAQuantityDataElement : SADoubleDataElement
    {
    }
}
