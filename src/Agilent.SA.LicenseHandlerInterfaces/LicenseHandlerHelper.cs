using Agilent.SA.InstInterfaces;

namespace Agilent.SA.LicenseHandlerInterfaces
{
	/// <summary>
	/// Finds the instrument's licence handler.
	/// </summary>
	public static class LicenseHandlerHelper
	{
		/// <summary>
		/// The licence handler that the application registered, or null when it has no licence server.
		/// </summary>
		public static ILicenseHandler GetLicenseHandler()
		{
			return InstrumentServiceProvider.GetService<ILicenseHandler>();
		}
	}
}
