using System;
using System.Collections.Generic;
using Keysight.SA.InstConfInterfaces;

namespace Xsa.InstConfiguration
{
	/// <summary>
	/// The application settings of the settings file: name to value.
	/// </summary>
	public class XsaAppSettings : IxSAAppSettings
	{
		private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The value of a setting; null when the file has none.</summary>
		public string this[string name]
		{
			get
			{
				string value;
				return _values.TryGetValue(name, out value) ? value : null;
			}
			set { _values[name] = value; }
		}
	}
}
