namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="IBooleanParameter"/>.
    /// </summary>
    public interface IBooleanParameterArray : IParameterArray<bool>
    {
        new IBooleanParameter this[int index] { get; }
    }
}
