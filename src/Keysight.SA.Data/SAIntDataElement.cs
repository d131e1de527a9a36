namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// The data element of an int parameter.
    /// </summary>
    public class SAIntDataElement : SADataElement
    {
        public SAIntDataElement()
            : base(0)
        {
        }

        public new int Value
        {
            get { return (int)base.Value; }
            set { base.Value = value; }
        }
    }
}
