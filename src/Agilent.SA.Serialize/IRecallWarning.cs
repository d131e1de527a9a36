namespace Agilent.SA.Serialize
{
    /// <summary>
    /// a warning that an import or recall collected while it went on
    /// </summary>
    public interface IRecallWarning
    {
    }
}
