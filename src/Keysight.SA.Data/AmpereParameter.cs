using System.ComponentModel;

namespace Keysight.SA.Data
{
    /// <summary>
    /// A Quantity Parameter with units in Amperes
    /// </summary>
    [DesignerCategory("")]
    public class AmpereParameter : QuantityParameter
    {
        /// <summary>
        /// Constructor. Sets Cdf type name to 'A3' and unit to Ampere
        /// </summary>
        public AmpereParameter()
            : base(new SAFixedUnitDataElement(typeof (AmpereUnit)), "A3", AmpereUnit.Ampere)
        {
        }
    }
}
