namespace Agilent.SA.Types
{
    /// <summary>
    /// kind of data an exported data file holds; its header names it with ToHeaderString()
    /// </summary>
    public enum DataFileType
    {
        MeasResult
    }
}
