namespace Agilent.SA.Types
{
    /// <summary>
    /// An on/off setting as SCPI gives it (OFF|ON).
    /// </summary>
    public enum OnOffValue
    {
        Off,
        On,
    }
}
