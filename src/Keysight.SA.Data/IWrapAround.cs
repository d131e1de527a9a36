namespace Keysight.SA.Data
{
    /// <summary>
    /// Marks a parameter whose steps wrap around from its last member to its first.
    /// </summary>
    public interface IWrapAround
    {
    }
}
