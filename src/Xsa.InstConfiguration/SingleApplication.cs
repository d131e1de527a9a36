using System;
using System.Diagnostics;
using System.IO;
using Agilent.SA.InstInterfaces;
using Keysight.SA.InstConfInterfaces;

namespace Xsa.InstConfiguration
{
	/// <summary>
	/// Finds running instances of the instrument software per process configuration, and names the
	/// configurations for the user.
	/// </summary>
	public static class SingleApplication
	{
		private static readonly string[] ProcessArgumentKeys = new string[] { "process:", "module:" };

		/// <summary>
		/// True if a process of the exe runs the process configuration.
		/// </summary>
		/// <param name="exeName">The exe, e.g. "Agilent.SA.xSA.exe".</param>
		/// <param name="procConfigName">The process configuration; null or empty for any.</param>
		/// <param name="includeCurrentProcess">true to count this process too.</param>
		/// <param name="matchProcessConfig">true to count only processes that run procConfigName;
		/// a process whose command line cannot be read counts as running it.</param>
		public static bool IsAlreadyRunning(string exeName, string procConfigName, bool includeCurrentProcess, bool matchProcessConfig)
		{
			int currentId = Process.GetCurrentProcess().Id;
			foreach (Process proc in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
			{
				try
				{
					if ((proc.Id == currentId && !includeCurrentProcess) || proc.HasExited)
						continue;
					if (!matchProcessConfig || string.IsNullOrEmpty(procConfigName))
						return true;
					string running = GetRunningProcConfigName(proc.Id);
					if (running == null || running == procConfigName)
						return true;
				}
				catch (InvalidOperationException)
				{
					// the process ended meanwhile
				}
				finally
				{
					proc.Dispose();
				}
			}
			return false;
		}

		/// <summary>The display name of the process configuration; empty when it is unknown.</summary>
		public static string GetProcConfigDisplayName(string procConfigName)
		{
			XsaProcessConfiguration config = GetProcessConfiguration(procConfigName);
			return config != null ? config.DisplayName : string.Empty;
		}

		/// <summary>The exe with the display name of the process configuration, e.g. "Agilent.SA.xSA.exe (Signal Analyzer)".</summary>
		public static string GetProcConfigDisplayName(string exeName, string procConfigName)
		{
			string displayName = GetProcConfigDisplayName(procConfigName);
			return string.IsNullOrEmpty(displayName) ? exeName : string.Format("{0} ({1})", exeName, displayName);
		}

		/// <summary>The product family of the process configuration; empty when it is unknown.</summary>
		public static string GetProcConfigFamilyName(string procConfigName)
		{
			XsaProcessConfiguration config = GetProcessConfiguration(procConfigName);
			return config != null ? config.FamilyName : string.Empty;
		}

		private static XsaProcessConfiguration GetProcessConfiguration(string procConfigName)
		{
			XsaConfiguration sConfig = InstrumentServiceProvider.GetService<IxSAConfiguration>() as XsaConfiguration;
			if (sConfig == null || string.IsNullOrEmpty(procConfigName))
				return null;
			return sConfig.GetProcessConfiguration(procConfigName);
		}

		/// <summary>
		/// The process configuration that a running process was started with (its "/Process:" argument,
		/// else the first enabled one); null when its command line cannot be read.
		/// </summary>
		private static string GetRunningProcConfigName(int processId)
		{
			string cmdLinePath = string.Format("/proc/{0}/cmdline", processId);
			if (!File.Exists(cmdLinePath))
				return null;

			foreach (string arg in File.ReadAllText(cmdLinePath).Split('\0'))
			{
				if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
					continue;
				foreach (string key in ProcessArgumentKeys)
				{
					if (arg.Substring(1).StartsWith(key, StringComparison.OrdinalIgnoreCase))
						return arg.Substring(1 + key.Length);
				}
			}

			IxSAConfiguration sConfig = InstrumentServiceProvider.GetService<IxSAConfiguration>();
			string[] enabled = sConfig != null ? sConfig.GetEnabledConfigurationNames() : new string[0];
			return enabled.Length > 0 ? enabled[0] : string.Empty;
		}
	}
}
