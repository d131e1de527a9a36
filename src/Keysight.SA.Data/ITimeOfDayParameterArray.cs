namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of <see cref="ITimeOfDayParameter"/>.
    /// </summary>
    public interface ITimeOfDayParameterArray : IDoubleParameterArray
    {
        new ITimeOfDayParameter this[int index] { get; }
    }
}
