namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="IListParameter"/>.
    /// </summary>
    public interface IListParameterArray : IParameterArray
    {
        new IListParameter this[int index] { get; }
    }
}
