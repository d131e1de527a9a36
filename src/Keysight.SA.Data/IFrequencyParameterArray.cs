namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="IFrequencyParameter"/>.
    /// </summary>
    public interface IFrequencyParameterArray : IParameterArray<double>
    {
        new IFrequencyParameter this[int index] { get; }
    }
}
