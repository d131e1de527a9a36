namespace Keysight.SA.Data
{
    /// <summary>
    /// A numeric parameter whose value and limits are of type <typeparamref name="T"/>.
    /// </summary>
    public interface INumericParameter<T> : INumericParameter, IParameter<T>
    {
        new T MinValue { get; set; }

        new T MaxValue { get; set; }
    }
}
