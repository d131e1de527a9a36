using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Agilent.SA.Utils
{
	/// <summary>
	/// The process's memory use and the machine's LAN connections, for the system report.
	/// </summary>
	public static class SystemUtils
	{
		/// <summary>The process's private bytes.</summary>
		public static long GetPrivateBytes()
		{
			using (Process process = Process.GetCurrentProcess())
			{
				return process.PrivateMemorySize64;
			}
		}

		/// <summary>The process's virtual bytes.</summary>
		public static long GetVirtualBytes()
		{
			using (Process process = Process.GetCurrentProcess())
			{
				return process.VirtualMemorySize64;
			}
		}

		/// <summary>
		/// The machine's LAN connections (network interfaces other than loopback and tunnels): for each,
		/// its IPv4 address, IPv6 address, link-local IPv6 address and operational status ("" where it
		/// has none). Returns the number of connections.
		/// </summary>
		public static int GetLanInfo(out string[] ip4, out string[] ip6, out string[] ipLocal, out string[] status)
		{
			List<string> ip4List = new List<string>();
			List<string> ip6List = new List<string>();
			List<string> localList = new List<string>();
			List<string> statusList = new List<string>();

			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
					nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
					continue;

				string v4 = string.Empty, v6 = string.Empty, local = string.Empty;
				foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses)
				{
					if (info.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						if (v4.Length == 0)
							v4 = info.Address.ToString();
					}
					else if (info.Address.AddressFamily == AddressFamily.InterNetworkV6)
					{
						if (info.Address.IsIPv6LinkLocal)
						{
							if (local.Length == 0)
								local = info.Address.ToString();
						}
						else if (v6.Length == 0)
							v6 = info.Address.ToString();
					}
				}
				ip4List.Add(v4);
				ip6List.Add(v6);
				localList.Add(local);
				statusList.Add(nic.OperationalStatus.ToString());
			}

			ip4 = ip4List.ToArray();
			ip6 = ip6List.ToArray();
			ipLocal = localList.ToArray();
			status = statusList.ToArray();
			return ip4.Length;
		}
	}
}
