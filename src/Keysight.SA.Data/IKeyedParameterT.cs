namespace Keysight.SA.Data
{
    /// <summary>
    /// A keyed parameter array of values of type <typeparamref name="T"/>.
    /// </summary>
    public interface IKeyedParameter<T> : IKeyedParameter
    {
        void AddExactKeyedParameter(string key, IParameter<T> p);

        IParameter<T> GetExactKeyedParameter(string key);

        IParameter<T> GetKeyedParameter(string key);
    }
}
