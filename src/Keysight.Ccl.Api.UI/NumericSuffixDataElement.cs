using System;
using System.Globalization;
using Keysight.Ccl.Api.UI.Scpi;

namespace Keysight.Ccl.Api.UI
{
    /// <summary>
    /// Holds the numeric suffix of a SCPI header (the 2 of TRACe2), 1 when the header has none.
    /// The node that owns it stores the suffix while the header is resolved; the command's actions read it.
    /// </summary>
    public class NumericSuffixDataElement : IScpiSetting
    {
        private int m_value;
        private int m_min;
        private int m_max;

        public NumericSuffixDataElement()
            : this(1, 1, int.MaxValue)
        {
        }

        public NumericSuffixDataElement(int value, int min, int max)
        {
            m_min = min;
            m_max = max;
            m_value = value;
        }

        public int Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Smallest suffix the header accepts.
        /// </summary>
        public int MinValue
        {
            get { return m_min; }
            set { m_min = value; }
        }

        /// <summary>
        /// Largest suffix the header accepts.
        /// </summary>
        public int MaxValue
        {
            get { return m_max; }
            set { m_max = value; }
        }

        /// <summary>
        /// True when a header may carry this suffix.
        /// </summary>
        public bool IsValid(int suffix)
        {
            return suffix >= m_min && suffix <= m_max;
        }

        object IScpiSetting.Value
        {
            get { return m_value; }
            set { m_value = Convert.ToInt32(value, CultureInfo.InvariantCulture); }
        }
    }
}
