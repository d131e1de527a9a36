namespace Keysight.SA.Data
{
    /// <summary>
    /// An enum parameter of the enum type <typeparamref name="T"/>.
    /// </summary>
    public interface IEnumParameter<T> : IEnumParameter, IParameter<T>
    {
        new T Value { get; set; }

        new T DefaultValue { get; set; }
    }
}
