namespace Keysight.SA.Data
{
    /// <summary>
    /// A double parameter of a quantity (frequency).
    /// </summary>
    public interface IFrequencyParameter : IDoubleParameter
    {
        int Precision { get; set; }
    }
}
