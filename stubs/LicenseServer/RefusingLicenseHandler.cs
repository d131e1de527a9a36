// Stands in for the instrument's licence server (the Keysight licence handler behind ILicenseHandler),
// which cannot be had here. It refuses every licence and every licence property and lists no options,
// always: nothing in it can be set to grant one.
using System;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LicenseServer
{
	public sealed class RefusingLicenseHandler : ILicenseHandler
	{
		/// <summary>Every feature is known and refused: not licensed, no property.</summary>
		public ILogicalLicenseInfo GetLicenseInfo(string featureKey)
		{
			return RefusedLicense.Instance;
		}

		public bool TryGetLicenseProperty<T>(string featureKey, out ILogicalLicenseProperty<T> property)
		{
			property = null;
			return false;
		}

		public string GetHardwareOptionList(bool includeAll)
		{
			return string.Empty;
		}

		public string[] GetInstalledPhysicalLicenseList(bool includeAll)
		{
			return new string[0];
		}

		public string GetDescription(string partNumber)
		{
			return string.Empty;
		}

		/// <summary>No licence ever changes state, so a subscriber is never called.</summary>
		public void Subscribe(string featureKey, EventHandler handler)
		{
		}

		private sealed class RefusedLicense : ILogicalLicenseInfo
		{
			public static readonly RefusedLicense Instance = new RefusedLicense();

			public bool State { get { return false; } }

			public ILogicalLicenseProperty Property { get { return null; } }
		}
	}
}
