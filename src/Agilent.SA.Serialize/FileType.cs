namespace Agilent.SA.Serialize
{
    /// <summary>
    /// formatter a state or data table is saved with
    /// </summary>
    public enum FileType
    {
        Binary,
        Soap
    }
}
