namespace Agilent.SA.Types
{
    /// <summary>
    /// field-strength unit of an antenna correction
    /// </summary>
    public enum AntennaUnit
    {
        None,
        dBuV_m,
        dBuA_m,
        dBpT,
        dBG,
        dBuA
    }
}
