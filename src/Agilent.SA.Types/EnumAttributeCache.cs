namespace Agilent.SA.Types
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// The attribute entries of enum members, read by reflection the first time a member is asked for.
    /// </summary>
    public class EnumAttributeCache<T>
        where T : EnumValueAttributeEntry, new()
    {
        private readonly ConcurrentDictionary<Enum, T> m_Entries = new ConcurrentDictionary<Enum, T>();

        public T GetValueEntry(Enum value)
        {
            return m_Entries.GetOrAdd(value, v =>
            {
                T entry = new T();
                entry.Initialize(v);
                return entry;
            });
        }
    }
}
