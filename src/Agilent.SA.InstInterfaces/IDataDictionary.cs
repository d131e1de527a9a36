namespace Agilent.SA.InstInterfaces
{
    using System.Collections;

    /// <summary>
    /// A named dictionary of data objects (parameters, parameter arrays, child dictionaries),
    /// searched in its parent when <see cref="SearchUpper"/> is set.
    /// </summary>
    public interface IDataDictionary : IDictionary
    {
        string Name { get; set; }

        bool SearchUpper { get; set; }

        IDataDictionary Parent { get; set; }

        object this[string name] { get; set; }

        void Add(string name, object val);

        bool Contains(string name);

        bool Contains(string name, bool searchUpperForThisSearch);

        void Remove(string name);

        object SafeGet(string key);

        TOut SafeGet<TOut>(string key) where TOut : class;

        TOut SafeGetIfExists<TOut>(string key) where TOut : class;

        TOut SafeGetValue<TOut>(string key);
    }
}
