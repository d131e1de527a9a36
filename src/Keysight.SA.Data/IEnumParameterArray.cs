namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="IEnumParameter"/>.
    /// </summary>
    public interface IEnumParameterArray : IParameterArray
    {
        new IEnumParameter this[int index] { get; }
    }
}
