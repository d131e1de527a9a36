// Stands in for the instrument application Agilent.SA.xSA.exe, which hosts this library and is not in
// this repository: it takes LaunchXSA's arguments, registers the host's services, builds one
// measurement, runs the SCPI program messages of its standard input and shows its main window until
// that input ends or the window is closed.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Instrument.Shared.Logging;
using Agilent.SA.Utils;
using Xsa.InstConfiguration;

namespace Agilent.SA.xSA
{
	public static class Program
	{
		/// <summary>The configuration, services and measurement of this process, for what extends the host.</summary>
		public static HostServices Host { get; private set; }

		/// <summary>The SCPI server of this process, blocked when the application crashes.</summary>
		public static ScpiServer ScpiServer { get; } = new ScpiServer();

		/// <summary>The SCPI tree of this process and the standard input that it reads program messages from.</summary>
		public static ScpiInput ScpiInput { get; private set; }

		[STAThread]
		public static int Main(string[] args)
		{
			// Mono keeps event log entries only in a local event log; unless one is set, the one in the user's instrument folder
			if (Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") == null)
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Keysight", SaveRecallHelper.InstrumentFolderName, "EventLog"));

			// a crash is reported through ErrorReporter.exe, which ends the application
			InstrumentServiceProvider.AddService<IScpiServer>(ScpiServer);
			AppDomain.CurrentDomain.UnhandledException += (sender, e) => OnCrash(e.ExceptionObject as Exception);
			System.Windows.Forms.Application.ThreadException += (sender, e) => OnCrash(e.Exception);

			string processConfigName = null;
			int launchDelayMs = 0;
			foreach (string arg in args)
			{
				// "/Process:<name>" and "/LaunchDelay:<ms>" from LaunchXSA; other arguments are not used here
				string value;
				if (TryGetArgument(arg, "Process", out value))
					processConfigName = value;
				else if (!TryGetArgument(arg, "LaunchDelay", out value))
					Console.Error.WriteLine("Agilent.SA.xSA: argument not used: " + arg);
				else if (!int.TryParse(value, out launchDelayMs))
					Console.Error.WriteLine("Agilent.SA.xSA: /LaunchDelay needs milliseconds: " + arg);
			}

			XsaConfiguration config = new XsaConfiguration();
			if (!config.SelectCurrentProcessConfig(processConfigName))
			{
				Console.Error.WriteLine("Agilent.SA.xSA: unknown or disabled process configuration: " + processConfigName);
				return 1;
			}

			// LaunchXSA staggers the start of several configurations
			if (launchDelayMs > 0)
				Thread.Sleep(launchDelayMs);

			System.Windows.Forms.Application.EnableVisualStyles();
			MainForm form = new MainForm(config);
			Host = new HostServices(config, form);
			Host.Register();
			Host.BuildMeasurement();
			form.ShowHost(Host);
			ScpiInput = new ScpiInput(Host.MessageService, Host.Measurement.DataDictionary);
			form.Shown += delegate { ScpiInput.Start(form, ScpiServer); };

			System.Windows.Forms.Application.Run(form);
			return 0;
		}

		/// <summary>Writes the crash report and hands it to ErrorReporter, which ends the application.</summary>
		private static void OnCrash(Exception exception)
		{
			string report = "Agilent.SA.xSA ended by an unhandled exception:" + Environment.NewLine + exception + Environment.NewLine;
			if (Host != null)
				report += "Recent diagnostics:" + Environment.NewLine + Host.DiagRuntimeData.GetRecentEntriesForEventLog();
			ErrorReporter.LaunchErrorReporter(report, exception);
		}

		private static bool TryGetArgument(string arg, string key, out string value)
		{
			value = null;
			string prefix = key + ":";
			if (arg.Length > prefix.Length && (arg[0] == '/' || arg[0] == '-') &&
				string.Compare(arg, 1, prefix, 0, prefix.Length, StringComparison.OrdinalIgnoreCase) == 0)
			{
				value = arg.Substring(1 + prefix.Length);
				return true;
			}
			return false;
		}
	}
}
