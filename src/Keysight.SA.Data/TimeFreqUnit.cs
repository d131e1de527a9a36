namespace Keysight.SA.Data
{
    /// <summary>
    /// Whether a time-or-frequency parameter holds its value as a time (s) or as a frequency (Hz).
    /// </summary>
    public enum TimeFreqUnit
    {
        Time,
        Frequency,
    }
}
