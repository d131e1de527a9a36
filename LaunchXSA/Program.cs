using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;

namespace Agilent.SA.LaunchXSA
{
	/// <summary>
	/// LaunchXSA.exe: ends running instances, copies "My Documents Master" and starts Agilent.SA.xSA.exe
	/// once per selected process configuration; the work is done by LauncherUtils.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			// Mono keeps event log entries only in a local event log; unless one is set, the one in the user's instrument folder
			if (Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE") == null)
				Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Keysight", SaveRecallHelper.InstrumentFolderName, "EventLog"));

			// the process configurations are read while the command line is parsed
			InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration());

			LauncherUtils.CmdLineArgs cmdLine = new LauncherUtils.CmdLineArgs(args);
			foreach (ArgumentParseError error in cmdLine.ParseErrors)
			{
				Console.WriteLine("{0}: {1}", error.Severity, error);
			}
			if (cmdLine.ShowUsage || !cmdLine.ParsedOK)
			{
				Console.WriteLine(cmdLine.CreateShowUsageText(LauncherUtils.LaunchXSAProcessName,
					"Starts the X-Series signal analyzer application.",
					"Start every enabled process configuration."));
				return cmdLine.ShowUsage ? 0 : 2;
			}

			using (LauncherUtils launcher = new LauncherUtils())
			{
				launcher.StatusTextEvent += Console.WriteLine;
				launcher.DebugStatusEvent += delegate(string message, string context, TraceLevel messageType, LauncherUtils.VerbosityLevel verbosityLevel)
				{
					// quiet mode shows the minimal status messages only
					if (!cmdLine.Quiet || verbosityLevel == LauncherUtils.VerbosityLevel.Low)
						Console.WriteLine("{0}: {1}", messageType, message);
				};
				if (!cmdLine.Quiet)
					launcher.ShowMessageBoxEvent += ShowMessageBox;

				if (!launcher.KillRunningXSA(cmdLine.Quiet, cmdLine.ProcessConfigurations))
					return 1;

				// the copy runs beside the launch; RunMultipleSA waits for it to finish
				launcher.CopyMasterToMyDocuments(Path.Combine(System.Windows.Forms.Application.StartupPath, LauncherUtils.MyDocumentsMaster));
				bool launched = launcher.RunMultipleSA(cmdLine, cmdLine.ProcessConfigurations);
				launcher.OverlapWithXSA(launched, cmdLine);
				return launched ? 0 : 1;
			}
		}

		private static bool ShowMessageBox(string errMsg, string prompt, LauncherUtils.ShowMessageBoxType boxType)
		{
			Console.WriteLine(errMsg);
			if (boxType == LauncherUtils.ShowMessageBoxType.OkError)
			{
				MessageBox.Show(errMsg, "LaunchXSA", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}
			return MessageBox.Show(errMsg + Environment.NewLine + prompt, "LaunchXSA", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
		}
	}
}
