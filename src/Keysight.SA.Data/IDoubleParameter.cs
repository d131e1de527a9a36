/*
 * Adds to a numeric parameter of doubles a display accuracy, NaN acceptance, a text suffix, and
 * double parameters that supply its dynamic limits.
 */
namespace Keysight.SA.Data
{
    using Keysight.Ccl.Api.UI;

    /// <summary>
    /// A numeric parameter of double values.
    /// </summary>
    public interface IDoubleParameter : INumericParameter<double>
    {
        Accuracy Accuracy { get; set; }

        bool NanAllowed { get; set; }

        string FormattedValueSuffix { get; set; }

        IDoubleParameter DynamicMin { get; set; }

        IDoubleParameter DynamicMax { get; set; }
    }
}
