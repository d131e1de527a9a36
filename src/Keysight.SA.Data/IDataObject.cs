namespace Keysight.SA.Data
{
    /// <summary>
    /// A data object holding one value with its default.
    /// </summary>
    public interface IDataObject : ISetting
    {
        object Value { get; set; }

        object DefaultValue { get; set; }

        bool Enabled { get; set; }
    }
}
