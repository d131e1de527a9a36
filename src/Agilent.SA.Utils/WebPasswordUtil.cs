/*
 * Fetches a message by key from the resource manager named "common", which it gets from the
 * factory registered with the instrument service provider.
 */
using Agilent.SA.InstInterfaces; // For service provider

using Agilent.SA.SystemInternal; // For getting common messages

namespace Agilent.SA.Utils
{
    public static class WebPasswordUtil
    {
        public static string GetCommonMessage(string key)
        {
            ISAResourceManagerFactory factory = InstrumentServiceProvider.GetService<ISAResourceManagerFactory>();
            ISAResourceManager commonManager = factory.GetResourceManager("common");
            return commonManager.GetMessage(key);
        }
    }
}
