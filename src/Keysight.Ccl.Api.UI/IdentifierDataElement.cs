namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a name (an identifier, not free text).
    /// </summary>
    public class IdentifierDataElement : DataElement
    {
        public IdentifierDataElement(string value)
            : base(value)
        {
        }

        public new string Value
        {
            get { return (string)base.Value; }
            set { base.Value = value; }
        }
    }
}
