using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.Data.CdfExtensions;

namespace Keysight.SA.AppCommon
{
    /// <summary>
    /// What a parameter or parameter array gives the ScpiExtender: the SCPI query and command
    /// built by its OnCreateScpi* overrides. A parameter array's node carries a numeric suffix
    /// that selects its element; a parameter leaves the suffix alone.
    /// </summary>
    public interface IScpiProvider
    {
        ScpiQuery CreateScpiQuery(SANumericSuffixDataElement numericSuffix);

        ScpiCommand CreateScpiCommand(SANumericSuffixDataElement numericSuffix);
    }
}
