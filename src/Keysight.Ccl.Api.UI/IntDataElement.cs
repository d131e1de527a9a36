namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a whole number.
    /// </summary>
    public class IntDataElement : DataElement
    {
        public IntDataElement(int value)
            : base(value)
        {
        }

        public new int Value
        {
            get { return (int)base.Value; }
            set { base.Value = value; }
        }
    }
}
