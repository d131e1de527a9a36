/*
 * Declares the ampere unit list, named "A" in both GUI and SCPI.
 */
using Keysight.Ccl.Api.UI;

namespace Keysight.SA.Data
{
    [UnitList]
    public enum AmpereUnit
    {
        [GuiName("A")]
        [ScpiName("A")]
        Ampere
    }
}
