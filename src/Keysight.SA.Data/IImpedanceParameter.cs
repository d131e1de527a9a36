namespace Keysight.SA.Data
{
    /// <summary>
    /// A double parameter of a quantity (impedance).
    /// </summary>
    public interface IImpedanceParameter : IDoubleParameter
    {
    }
}
