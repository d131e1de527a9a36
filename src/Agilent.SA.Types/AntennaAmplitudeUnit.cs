namespace Agilent.SA.Types
{
    /// <summary>
    /// Units an amplitude is held or shown in.
    /// </summary>
    public enum AntennaAmplitudeUnit
    {
        dBm,
        Volts,
    }
}
