using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Agilent.SA.Instrument.Shared.Utils
{
    /// <summary>
    /// Interface for ordered dictionary that implements both
    /// System.Collection.Specialized.IOrderedDictionary and
    /// System.Collections.Generic.IDictionary&lt;TKey, TValue&gt;
    /// </summary>
    public interface IOrderedDictionary<TKey, TValue> : IOrderedDictionary, IDictionary<TKey, TValue>
    {
        void Add(TKey key, TValue value);
        /// <summary>
        /// Unlike Add, Insert places the pair at a given position.
        /// </summary>
        void Insert(int index, TKey key, TValue value);
        /// <summary>
        /// The new keyword hides the object-typed positional indexer from the non-generic
        /// interface, so access by position gives TValue.
        /// </summary>
        new TValue this[int index] { get; set; }
    }
}
