namespace Keysight.SA.Data
{
    /// <summary>
    /// A double parameter of a quantity (relative amplitude).
    /// </summary>
    public interface IRelativeAmplitudeParameter : IDoubleParameter
    {
    }
}
