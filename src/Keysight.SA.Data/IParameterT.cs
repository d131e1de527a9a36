namespace Keysight.SA.Data
{
    /// <summary>
    /// A parameter whose value is of type <typeparamref name="T"/>.
    /// </summary>
    public interface IParameter<T> : IParameter
    {
        new T Value { get; set; }

        new T DefaultValue { get; set; }
    }
}
