namespace Keysight.SA.Data
{
    /// <summary>
    /// A parameter holding a string.
    /// </summary>
    public interface IStringParameter : IParameter<string>
    {
    }
}
