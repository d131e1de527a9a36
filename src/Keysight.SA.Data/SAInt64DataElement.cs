namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// The data element of a 64-bit integer parameter.
    /// </summary>
    public class SAInt64DataElement : DataElement
    {
        public SAInt64DataElement()
            : base(0L)
        {
        }
    }
}
