namespace Keysight.SA.Data
{
    /// <summary>
    /// An array of parameters with values of type <typeparamref name="T"/>.
    /// </summary>
    public interface IParameterArray<T> : IParameterArray
    {
        new T DefaultValue { get; set; }
    }
}
