namespace Keysight.SA.Data
{
    /// <summary>
    /// The value a keyed enum parameter answers for a key it does not hold.
    /// </summary>
    public enum LxiInvalid
    {
        Invalid
    }
}
