namespace Keysight.SA.Data
{
    /// <summary>
    /// an item that a data dictionary holds by name (a parameter, a setting)
    /// </summary>
    public interface IDataItem
    {
    }
}
