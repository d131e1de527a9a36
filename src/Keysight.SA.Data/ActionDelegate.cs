namespace Keysight.SA.Data
{
    /// <summary>
    /// Receives the time as a string, not a numeric value.
    /// </summary>
    public delegate void ActionDelegate(string time);  // Added for MathMarker Table Control
}
