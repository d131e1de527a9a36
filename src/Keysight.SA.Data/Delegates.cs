namespace Keysight.SA.Data
{
    /// <summary>
    /// Invoked to get the key, so the key text can differ from call to call.
    /// </summary>
    public delegate string GetStringDelegate();	// used for dynamic key string

    /// <summary>
    /// Provides an alarm time and milliseconds as two doubles. Syntax is "as" for measurements.
    /// </summary>
    public delegate void AlarmTimeHandler(string key, double second, double fraction);
}
