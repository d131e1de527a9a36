using System;
using Agilent.SA.LogicalLicenseInterfaces;

namespace Agilent.SA.LicenseHandlerInterfaces
{
	/// <summary>
	/// The instrument's connection to the licence server.
	/// </summary>
	public interface ILicenseHandler
	{
		/// <summary>What the licence server knows of the feature, or null when it does not know it.</summary>
		ILogicalLicenseInfo GetLicenseInfo(string featureKey);

		/// <summary>The value of type T that the feature's licence carries; false when there is none.</summary>
		bool TryGetLicenseProperty<T>(string featureKey, out ILogicalLicenseProperty<T> property);

		/// <summary>The hardware options, comma separated (all of them, or the active ones only).</summary>
		string GetHardwareOptionList(bool includeAll);

		/// <summary>The installed licences, each "part number,...,state".</summary>
		string[] GetInstalledPhysicalLicenseList(bool includeAll);

		/// <summary>The description of a licence's part number.</summary>
		string GetDescription(string partNumber);

		/// <summary>Calls the handler when the state of the feature's licence changes.</summary>
		void Subscribe(string featureKey, EventHandler handler);
	}
}
