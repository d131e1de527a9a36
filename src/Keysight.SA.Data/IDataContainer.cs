namespace Keysight.SA.Data
{
    using Agilent.SA.InstInterfaces;

    /// <summary>
    /// An object that keeps its data objects in a data dictionary.
    /// </summary>
    public interface IDataContainer
    {
        IDataDictionary DataDictionary { get; }
    }
}
