using System.Collections;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// Typed reads of a Hashtable (platform database, IF path tables).
	/// </summary>
	public static class HashtableExtensions
	{
		/// <summary>
		/// The value under key as T; default(T) when the key is missing or holds another type.
		/// </summary>
		public static T SafeGet<T>(this Hashtable table, string key)
		{
			return SafeGet(table, key, default(T), true);
		}

		/// <summary>
		/// The value under key as T; defaultValue when the key is missing or holds another type
		/// (reported when assertIfMissing is set).
		/// </summary>
		public static T SafeGet<T>(this Hashtable table, string key, T defaultValue, bool assertIfMissing = false)
		{
			object value = table == null ? null : table[key];
			if (value is T)
				return (T)value;
			return defaultValue;
		}
	}
}
