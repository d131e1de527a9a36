namespace Keysight.SA.Data
{
    /// <summary>
    /// A setting kept in a data dictionary: a key under which it is saved, the save/recall flags
    /// (<see cref="Agilent.SA.Serialize.SaveRecallType"/> as int) and a preset to its default.
    /// </summary>
    public interface ISetting : IDataItem
    {
        string Key { get; set; }

        int SaveRecallType { get; set; }

        void Preset();
    }
}
