using System;
using Keysight.SA.InstConfInterfaces;
using Microsoft.Win32;

namespace Xsa.InstConfiguration
{
	/// <summary>
	/// Reads and writes the instrument software's values in the registry.
	/// </summary>
	public static class RegHelper
	{
		private const string ProductRoot = @"SOFTWARE\Keysight\SignalAnalysis\xSA\";

		/// <summary>The registry path (under HKEY_LOCAL_MACHINE) of each key.</summary>
		private static string GetKeyPath(RegistryKeys key)
		{
			// Only SessionManager_MemoryManagement lies outside the product root; a value not in
			// RegistryKeys throws.
			switch (key)
			{
				case RegistryKeys.AppCommon:
					return ProductRoot + "AppCommon";
				case RegistryKeys.NonVolatile:
					return ProductRoot + "NonVolatile";
				case RegistryKeys.InstSimulate:
					return ProductRoot + "InstSimulate";
				case RegistryKeys.InstConfiguration:
					return ProductRoot + "InstConfiguration";
				case RegistryKeys.OneKey_PathTree:
					return ProductRoot + "OneKey";
				case RegistryKeys.SessionManager_MemoryManagement:
					return @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management";
				default:
					throw new ArgumentOutOfRangeException("key", key, "Unknown registry key");
			}
		}

		/// <summary>Reads a value; false (and default value) when the key or value is missing or of another type.</summary>
		public static bool TryGetKeyValue<T>(RegistryKeys key, string valueName, out T value)
		{
			return TryGetKeyValue(key, valueName, null, out value, default(T), false);
		}

		/// <summary>Reads a value; false and defaultValue when the key or value is missing or of another type.</summary>
		public static bool TryGetKeyValue<T>(RegistryKeys key, string valueName, out T value, T defaultValue)
		{
			return TryGetKeyValue(key, valueName, null, out value, defaultValue, false);
		}

		/// <summary>
		/// Reads a value under a sub key of the key; false and defaultValue when it is missing or of
		/// another type. With writeDefault a missing value is written with defaultValue.
		/// </summary>
		public static bool TryGetKeyValue<T>(RegistryKeys key, string valueName, string subKey, out T value, T defaultValue, bool writeDefault)
		{
			// Set first so that every false return leaves defaultValue in value.
			value = defaultValue;
			object raw = null;
			try
			{
				// Opened read-only; a missing key gives null, and an exception such as a missing
				// read right gives false.
				using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(GetPath(key, subKey), false))
				{
					if (regKey != null)
						raw = regKey.GetValue(valueName);
				}
			}
			catch (Exception)
			{
				return false;
			}

			// Even when writeDefault stores defaultValue, the call still returns false.
			if (raw == null)
			{
				try
				{
					if (writeDefault)
						SetKeyValue(key, valueName, subKey, defaultValue);
				}
				catch (Exception)
				{
					// the value stays missing (no right to write it, or no default); defaultValue is returned
				}
				return false;
			}

			T converted;
			// A value that cannot be converted to T also returns false with defaultValue.
			if (!TryConvert(raw, out converted))
				return false;
			value = converted;
			return true;
		}

		/// <summary>Writes a value under a sub key of the key, creating them when missing.</summary>
		public static void SetKeyValue<T>(RegistryKeys key, string valueName, string subKey, T value)
		{
			using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(GetPath(key, subKey)))
			{
				object data = value;
				RegistryValueKind kind = RegistryValueKind.Unknown;
				// A bool is stored as a DWord 1 or 0 and an enum by its name, the forms TryConvert
				// reads back; other values get the kind SetValue infers from their type.
				if (value is bool)
				{
					data = (bool)data ? 1 : 0;
					kind = RegistryValueKind.DWord;
				}
				else if (value is Enum)
				{
					data = value.ToString();
					kind = RegistryValueKind.String;
				}
				if (kind == RegistryValueKind.Unknown)
					regKey.SetValue(valueName, data);
				else
					regKey.SetValue(valueName, data, kind);
			}
		}

		/// <summary>
		/// The product family that the instrument configuration stores (value "ProductFamily", by name
		/// or number); X_Series when none is stored.
		/// </summary>
		public static ProductFamilyEnum GetProductFamily()
		{
			string family;
			// A DWord converts to its decimal text, so a stored 1 gives PXA1x20 just as "pxa1x20"
			// does; a number such as 7 parses but is not defined, so it gives X_Series.
			if (TryGetKeyValue(RegistryKeys.InstConfiguration, "ProductFamily", out family, null))
			{
				ProductFamilyEnum result;
				if (Enum.TryParse(family.Trim(), true, out result) && Enum.IsDefined(typeof(ProductFamilyEnum), result))
					return result;
			}
			return ProductFamilyEnum.X_Series;
		}

		private static string GetPath(RegistryKeys key, string subKey)
		{
			string path = GetKeyPath(key);
			// A null or empty subKey means the key itself.
			if (!string.IsNullOrEmpty(subKey))
				path += @"\" + subKey;
			return path;
		}

		private static bool TryConvert<T>(object raw, out T value)
		{
			value = default(T);
			if (raw is T)
			{
				value = (T)raw;
				return true;
			}
			try
			{
				Type target = typeof(T);
				if (target == typeof(bool))
				{
					bool b;
					string text = raw.ToString().Trim();
					// A DWord or QWord counts as true when nonzero; text may be "true" or "false"
					// in any case, or a whole number such as "2".
					if (raw is int || raw is long)
						b = Convert.ToInt64(raw) != 0;
					else if (!bool.TryParse(text, out b))
					{
						long number;
						if (!long.TryParse(text, out number))
							return false;
						b = number != 0;
					}
					value = (T)(object)b;
					return true;
				}
				if (target == typeof(string[]))
				{
					value = (T)(object)new string[] { raw.ToString() };
					return true;
				}
				if (target.IsEnum)
				{
					value = (T)Enum.Parse(target, raw.ToString(), true);
					return true;
				}
				if (raw is string[] || raw is byte[])
					return false;
				// Invariant culture, so the text "1.5" reads as 1.5 whatever the machine's locale;
				// an overflow, such as a DWord of 300 read as a byte, ends in the catch and gives
				// false.
				value = (T)Convert.ChangeType(raw, target, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
