namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// The data element of a text value, with the least and greatest length that a SCPI
    /// string argument for it may have.
    /// </summary>
    public class StringDataElement : DataElement
    {
        private readonly int m_MinLength;
        private readonly int m_MaxLength = int.MaxValue;

        public StringDataElement(string value)
            : base(value ?? string.Empty)
        {
        }

        public StringDataElement(string value, int minLength, NumericConstraint maxLength)
            : base(value ?? string.Empty)
        {
            m_MinLength = minLength;
            m_MaxLength = maxLength.Value;
        }

        public int MinLength
        {
            get { return m_MinLength; }
        }

        public int MaxLength
        {
            get { return m_MaxLength; }
        }

        public new string Value
        {
            get { return (string)base.Value; }
            set { base.Value = value; }
        }
    }
}
