namespace Keysight.SA.Data
{
    /// <summary>
    /// A numeric parameter of int values.
    /// </summary>
    public interface IIntParameter : INumericParameter<int>
    {
    }
}
