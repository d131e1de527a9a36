namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// The data element of an SA parameter that is not a number with a unit (an int, a shell parameter's element).
    /// </summary>
    public class SADataElement : DataElement
    {
        public SADataElement(object value)
            : base(value)
        {
        }
    }
}
