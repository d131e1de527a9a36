using Agilent.SA.InstInterfaces;
using Keysight.SA.InstConfInterfaces;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Convenience properties in case you just want the raw object from the IxSAConfiguration, or to save you typing
    /// Also, a quick way to know if we are standalone versus a plug-in process.
    /// </summary>
    public static class XsaConfigUtil
    {
        /// <summary>
        /// Get the top level query interface that can give you AppSettings and other configuration data.
        /// </summary>
        public static IxSAConfiguration xSAConfig
        {
            get
            {
                // The service is looked up again on every read; nothing is cached here.
                IxSAConfiguration sConfig = InstrumentServiceProvider.GetService<IxSAConfiguration>();
                // The assertion does not stop the return, so a missing service still yields null
                // to the caller.
                AssertUtil.DebugAssert(nameof(XsaConfigUtil) + "." + nameof(xSAConfig), sConfig != null, "Could not find required IxSAConfiguration service", "", null);
                return sConfig;
            }
        }

        /// <summary>
        /// Get the raw application settings from xSAConfig
        /// </summary>
        public static IxSAAppSettings AppSettings
        {
            // If the service is missing, xSAConfig is null and this dereference throws a
            // NullReferenceException, as does IsStandalone.
            get { return xSAConfig.Settings.AppSettings; }
        }

        /// <summary>
        /// True if the application thinks it is in standalone, false otherwise.
        /// </summary>
        public static bool IsStandalone
        {
            get { return xSAConfig.IsStandaloneApp; }
        }
    }
}
