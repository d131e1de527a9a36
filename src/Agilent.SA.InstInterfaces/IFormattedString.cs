namespace Agilent.SA.InstInterfaces
{
    /// <summary>
    /// A value that shows itself as a formatted string (a date as YYYY/MM/DD, a time of day as hh:mm:ss).
    /// </summary>
    public interface IFormattedString
    {
        string FormattedString { get; }
    }
}
