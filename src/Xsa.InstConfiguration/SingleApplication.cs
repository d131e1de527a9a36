using System;
using System.Collections.Generic;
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
		/// <summary>
		/// Matched after a leading "/" or "-" and ignoring case, e.g. "/Process:SA" or
		/// "-module:SA".
		/// </summary>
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
			bool running = false;
			// Process names carry no extension, so "Agilent.SA.xSA.exe" is looked up as
			// "Agilent.SA.xSA".
			foreach (Process proc in GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)))
			{
				try
				{
					// after a match the loop goes on only to dispose the other processes
					if (running || (proc.Id == currentId && !includeCurrentProcess) || proc.HasExited)
						continue;
					// With matching off, or no configuration named, any live process of the exe
					// counts.
					if (!matchProcessConfig || string.IsNullOrEmpty(procConfigName) || RunsProcConfig(proc, procConfigName))
						running = true;
				}
				catch (InvalidOperationException)
				{
					// the process ended meanwhile
				}
				finally
				{
					// Every process the lookup returned is disposed here, whether it matched or
					// was skipped.
					proc.Dispose();
				}
			}
			return running;
		}

		/// <summary>
		/// The running processes of an exe, by its name without extension. Under Mono a managed exe's
		/// process is named after the runtime ("mono-sgen"), so there it is found by the exe that the
		/// runtime runs, the first argument of its command line that is not a runtime option.
		/// </summary>
		public static Process[] GetProcessesByName(string processName)
		{
			List<Process> found = new List<Process>(Process.GetProcessesByName(processName));
			// The type "Mono.Runtime" exists only under Mono; elsewhere the lookup by name is all.
			if (Type.GetType("Mono.Runtime") == null)
				return found.ToArray();

			// Processes not returned are disposed in this loop; the returned ones are the caller's
			// to dispose.
			foreach (Process proc in Process.GetProcesses())
			{
				string[] args = GetCommandLine(proc.Id);
				string exe = args == null ? null : Array.Find(args, arg => arg.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
				// E.g. "mono-sgen --debug Agilent.SA.xSA.exe /Process:SA" matches
				// "Agilent.SA.xSA"; the exe is the first argument ending in ".exe", and a process
				// already found by name is not added twice.
				if (exe != null && args[0] != exe && Path.GetFileName(args[0]).StartsWith("mono", StringComparison.Ordinal) &&
					string.Equals(Path.GetFileNameWithoutExtension(exe), processName, StringComparison.OrdinalIgnoreCase) &&
					!found.Exists(p => p.Id == proc.Id))
					found.Add(proc);
				else
					proc.Dispose();
			}
			return found.ToArray();
		}

		/// <summary>
		/// True if the process was started for the process configuration ("/Process:" on its command line,
		/// the first enabled configuration without it), or if its command line cannot be read.
		/// </summary>
		public static bool RunsProcConfig(Process proc, string procConfigName)
		{
			string running = GetRunningProcConfigName(proc.Id);
			// Compared ordinally, so "sa" does not match "SA", even though the argument key itself
			// ignores case.
			return running == null || running == procConfigName;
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
			string[] args = GetCommandLine(processId);
			if (args == null)
				return null;

			foreach (string arg in args)
			{
				if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
					continue;
				foreach (string key in ProcessArgumentKeys)
				{
					// The first matching argument wins, and "/Process:" alone gives an empty name.
					if (arg.Substring(1).StartsWith(key, StringComparison.OrdinalIgnoreCase))
						return arg.Substring(1 + key.Length);
				}
			}

			// The fallback reads this process's configuration service, not the other process's; an
			// empty result means no enabled configuration is known, and it matches only an empty
			// procConfigName.
			IxSAConfiguration sConfig = InstrumentServiceProvider.GetService<IxSAConfiguration>();
			string[] enabled = sConfig != null ? sConfig.GetEnabledConfigurationNames() : new string[0];
			return enabled.Length > 0 ? enabled[0] : string.Empty;
		}

		/// <summary>A process's command line (Linux's /proc); null where it cannot be read.</summary>
		private static string[] GetCommandLine(int processId)
		{
			try
			{
				string cmdLine = File.ReadAllText(string.Format("/proc/{0}/cmdline", processId));
				// Arguments end in NUL, e.g. "mono\0a.exe\0" gives { "mono", "a.exe" }; an empty
				// file gives { "" }, not null.
				return cmdLine.TrimEnd('\0').Split('\0');
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				// Where /proc is absent (Windows) or the process has ended, the read fails with an
				// IOException, so the result is null.
				return null;
			}
		}
	}
}
