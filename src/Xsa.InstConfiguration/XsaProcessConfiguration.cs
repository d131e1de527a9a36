using System;
using Keysight.SA.InstConfInterfaces;

namespace Xsa.InstConfiguration
{
	/// <summary>
	/// One process configuration of the instrument software, as the settings file lists it.
	/// </summary>
	public class XsaProcessConfiguration : IxSAProcessConfiguration
	{
		public XsaProcessConfiguration(string configurationName, string displayName, string familyName, bool enabled)
		{
			ConfigurationName = configurationName;
			DisplayName = displayName;
			FamilyName = familyName;
			Enabled = enabled;
		}

		public string ConfigurationName { get; private set; }

		public string DisplayName { get; private set; }

		/// <summary>The product family; it names the firmware path's registry key.</summary>
		public string FamilyName { get; private set; }

		/// <summary>Only enabled configurations are launched.</summary>
		public bool Enabled { get; private set; }
	}
}
