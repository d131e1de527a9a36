namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// A limit on a data element's value, such as the greatest length of a string element.
    /// </summary>
    public struct NumericConstraint
    {
        private readonly int m_Value;

        public NumericConstraint(int value)
        {
            m_Value = value;
        }

        public int Value
        {
            get { return m_Value; }
        }

        public static explicit operator NumericConstraint(int value)
        {
            return new NumericConstraint(value);
        }
    }
}
