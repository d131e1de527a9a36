namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of an on/off value.
    /// </summary>
    public class BooleanDataElement : DataElement
    {
        public BooleanDataElement(bool value)
            : base(value)
        {
        }

        public new bool Value
        {
            get { return (bool)base.Value; }
            set { base.Value = value; }
        }
    }
}
