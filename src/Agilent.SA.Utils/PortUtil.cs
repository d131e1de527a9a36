using System.Net.NetworkInformation;

namespace Agilent.SA.Utils
{
    public static class PortUtil
    {
        /// <summary> Check if specific network port is available </summary>
        /// <param name="port">port range is 0 - 65535.  Ports 0 to 1024 are reserved for system use.</param>
        /// <returns></returns>
        private static bool CheckAvailablePort(int port)
        {
            bool retVal = true;
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            System.Net.IPEndPoint[] addresses = ipGlobalProperties.GetActiveTcpListeners();
            foreach (System.Net.IPEndPoint endpoint in addresses)
            {
                if (endpoint.Port == port) { retVal = false; break; }
            }

            return retVal;
        }

        /// <summary>returns first available port starting at startAt if given, otherwise the next available port after the last one found</summary>
        public static int GetNextAvailablePort(int startAt = 0)
        {
            int start;
            if (startAt != 0)
            {
                start = startAt;
            }
            else
            {
                start = _lastSearchedPort + 1;
            }

            int retVal  = -1;
            // The port numbers 65535 and above are never tried. The result is -1 if nothing free
            // is found.
            for (int port=start; port<ushort.MaxValue; port++)
            {
                if (CheckAvailablePort(port))
                {
                    // Updated only on success, so a failed search leaves the next default start
                    // unchanged.
                    _lastSearchedPort = port;
                    retVal = port;
                    break;
                }
            }

            return retVal;
        }

        private static int _lastSearchedPort = 1025;
    }
}
