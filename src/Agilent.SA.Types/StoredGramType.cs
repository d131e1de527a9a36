namespace Agilent.SA.Types
{
    /// <summary>
    /// How a stored spectrogram is kept; UNDEFINED until a storage is chosen.
    /// </summary>
    public enum StoredGramType
    {
        UNDEFINED,
    }
}
