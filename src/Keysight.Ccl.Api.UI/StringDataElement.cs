namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a text value.
    /// </summary>
    public class StringDataElement : DataElement
    {
        public StringDataElement(string value)
            : base(value ?? string.Empty)
        {
        }

        public new string Value
        {
            get { return (string)base.Value; }
            set { base.Value = value; }
        }
    }
}
