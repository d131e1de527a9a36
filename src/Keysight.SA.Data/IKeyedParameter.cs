namespace Keysight.SA.Data
{
    /// <summary>
    /// A parameter array whose elements are found by a key (an LXI alarm name ...).
    /// </summary>
    public interface IKeyedParameter
    {
        IParameter this[int index] { get; set; }

        bool KeyedParameterExists(string key);

        bool ExactKeyedParameterExists(string exactKey);

        void AddExactKeyedIParameter(string key, IParameter p);

        void AddExactKeyedParameter(string key);

        void AddKeyedParameter(string key);

        IParameter GetExactKeyedIParameter(string key);

        IParameter GetKeyedIParameter(string key);
    }
}
