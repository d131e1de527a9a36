namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// The data element of a double parameter.
    /// </summary>
    public class SADoubleDataElement : DoubleDataElement
    {
        public SADoubleDataElement()
            : base(0.0)
        {
        }
    }
}
