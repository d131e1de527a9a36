namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="IIntParameter"/>.
    /// </summary>
    public interface IIntParameterArray : IParameterArray<int>
    {
        new IIntParameter this[int index] { get; }
    }
}
