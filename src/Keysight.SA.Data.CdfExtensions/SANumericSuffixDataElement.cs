using Keysight.Ccl.Api.UI;

namespace Keysight.SA.Data.CdfExtensions
{
    /// <summary>
    /// The numeric suffix of the SCPI node of an SA parameter array: it selects the array element
    /// (suffix 1 is element 0).
    /// </summary>
    public class SANumericSuffixDataElement : NumericSuffixDataElement
    {
        public SANumericSuffixDataElement()
        {
        }

        public SANumericSuffixDataElement(int value, int min, int max)
            : base(value, min, max)
        {
        }

        /// <summary>
        /// The array index that the suffix selects.
        /// </summary>
        public int Index
        {
            get { return Value - 1; }
        }
    }
}
