/*
 * Keeps one EnumAttributeCache per entry type, made on first request, so every caller asking for
 * the same T shares its cached entries.
 */
namespace Agilent.SA.Types
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// One attribute cache per kind of entry.
    /// </summary>
    public static class EnumAttribCache
    {
        private static readonly ConcurrentDictionary<Type, object> s_Caches = new ConcurrentDictionary<Type, object>();

        public static EnumAttributeCache<T> GetInstance<T>()
            where T : EnumValueAttributeEntry, new()
        {
            // Each key is only stored with a cache of its own T, so the cast holds.
            return (EnumAttributeCache<T>)s_Caches.GetOrAdd(typeof(T), t => new EnumAttributeCache<T>());
        }
    }
}
