namespace Keysight.SA.Data
{
    /// <summary>
    /// A double parameter of a quantity (time).
    /// </summary>
    public interface ITimeParameter : IDoubleParameter
    {
    }
}
