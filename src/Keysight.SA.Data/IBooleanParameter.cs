namespace Keysight.SA.Data
{
    /// <summary>
    /// An on/off parameter.
    /// </summary>
    public interface IBooleanParameter : IParameter<bool>
    {
    }
}
