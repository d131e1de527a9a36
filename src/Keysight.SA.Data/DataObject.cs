namespace Keysight.SA.Data
{
    /// <summary>
    /// What all data objects share: the lock taken while values are read or written as a whole
    /// (save, recall, formatting).
    /// </summary>
    public static class DataObject
    {
        public static readonly object SyncRoot = new object();
    }
}
