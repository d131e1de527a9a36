namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="IDoubleParameter"/>.
    /// </summary>
    public interface IDoubleParameterArray : IParameterArray<double>
    {
        new IDoubleParameter this[int index] { get; }
    }
}
