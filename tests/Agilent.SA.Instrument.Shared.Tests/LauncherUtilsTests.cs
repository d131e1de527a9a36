/*
 * Tests LauncherUtils with its events collecting status text, debug messages and message boxes
 * into lists. Covers a simulated launch of several process configurations, the wait for a launched
 * application, a missing executable, copying a master folder into the personal folder, and
 * front-panel detection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Agilent.SA.InstInterfaces;
using Agilent.SA.Utils;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
	[Collection("InstrumentServices")]
	public class LauncherUtilsTests
	{
		private readonly List<string> _status = new List<string>();
		private readonly List<string> _debug = new List<string>();
		private readonly List<string> _boxes = new List<string>();

		/// <summary>
		/// Runs once for the class; the test folder goes first on PATH, so a copy there is found
		/// before any other.
		/// </summary>
		static LauncherUtilsTests()
		{
			// XCOPY.exe is found on the PATH, as in Windows' system folder
			Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		}

		/// <summary>
		/// Registers an IxSAConfiguration before the launcher is built; the message-box handler
		/// records each message and always answers true.
		/// </summary>
		private LauncherUtils NewLauncher()
		{
			InstrumentServiceProvider.AddService<IxSAConfiguration>(new XsaConfiguration());
			LauncherUtils launcher = new LauncherUtils();
			launcher.StatusTextEvent += _status.Add;
			launcher.DebugStatusEvent += (message, context, level, verbosity) => _debug.Add(message);
			launcher.ShowMessageBoxEvent += (message, prompt, type) => { _boxes.Add(message); return true; };
			return launcher;
		}

		[Fact]
		public void SimulatedLaunchSkipsEachConfigurationWithStaggerAndUnknownArguments()
		{
			LauncherUtils launcher = NewLauncher();
			// "/Simulate" skips real launches; "SA|VXT" names two configurations, started in that
			// order.
			LauncherUtils.CmdLineArgs cmdLine = new LauncherUtils.CmdLineArgs(new[] { "/Simulate", "/Process:SA|VXT", "/Stagger:500", "/o:0", "/cdf:x" });

			Assert.True(launcher.KillRunningXSA(cmdLine.Quiet, cmdLine.ProcessConfigurations));
			Assert.True(launcher.RunMultipleSA(cmdLine, cmdLine.ProcessConfigurations));
			launcher.OverlapWithXSA(true, cmdLine);

			Assert.Equal(new[] { "Starting Signal Analyzer configuration's main process ...", "Starting Vector Transceiver configuration's main process ..." }, _status);
			Assert.Contains(_debug, m => m.EndsWith("RunSA(Agilent.SA.xSA.exe /cdf:x /Process:SA) simulation mode, skipping actual launch of xSA process"));
			// Only the second configuration gets /LaunchDelay:500 from /Stagger; /cdf:x passes
			// through, while /Simulate and /o:0 are not passed on.
			Assert.Contains(_debug, m => m.EndsWith("RunSA(Agilent.SA.xSA.exe /cdf:x /LaunchDelay:500 /Process:VXT) simulation mode, skipping actual launch of xSA process"));
			Assert.Empty(_boxes);
		}

		[Fact]
		public void OverlapReturnsWhenTheLaunchedApplicationNeverShowsUp()
		{
			LauncherUtils launcher = NewLauncher();
			LauncherUtils.CmdLineArgs cmdLine = new LauncherUtils.CmdLineArgs(new[] { "/o:0" });

			// launched, but no Agilent.SA.xSA.exe runs: it exited at once
			Assert.True(Task.Run(() => launcher.OverlapWithXSA(true, cmdLine)).Wait(TimeSpan.FromMinutes(1)));
			Assert.Contains(_debug, m => m.Contains("Waited for xSA to show up"));
		}

		[Fact]
		public void MissingApplicationIsReportedAndTheLaunchFails()
		{
			LauncherUtils launcher = NewLauncher();
			LauncherUtils.CmdLineArgs cmdLine = new LauncherUtils.CmdLineArgs(new[] { "/Process:SA" });

			// the test folder has no Agilent.SA.xSA.exe
			Assert.False(launcher.RunSA(cmdLine, 0, "SA"));

			// Assert.Single requires exactly one message box, opening with the failure text.
			Assert.StartsWith("Failed to launch Agilent.SA.xSA.exe." + Environment.NewLine + "File does not exist: ", Assert.Single(_boxes));
		}

		[Fact]
		public void MasterIsCopiedWhenNewerAndNotAgain()
		{
			LauncherUtils launcher = NewLauncher();
			string personal = SaveRecallHelper.GetPersonalFolder();
			// A GUID subfolder keeps this run apart from other runs and from files already in the
			// personal folder.
			string sub = "LauncherTest" + Guid.NewGuid().ToString("N");
			string master = Path.Combine(Path.GetTempPath(), sub, LauncherUtils.MyDocumentsMaster);
			// The empty folder checks that empty directories are copied too.
			Directory.CreateDirectory(Path.Combine(master, sub, "empty"));
			File.WriteAllText(Path.Combine(master, sub, "a.txt"), "a");
			try
			{
				Assert.False(launcher.CopyMasterToMyDocuments(Path.Combine(master, "missing")));
				// The copy is still reported in process after the call returns, so the test waits
				// for it before reading files.
				Assert.True(launcher.CopyMasterToMyDocuments(master));
				Assert.True(launcher.CopyMasterToMyDocumentsInProcess);
				launcher.CopyMasterToMyDocumentsWaitForCompletion();

				Assert.Equal("a", File.ReadAllText(Path.Combine(personal, sub, "a.txt")));
				Assert.True(Directory.Exists(Path.Combine(personal, sub, "empty")));
				// Nothing in the master is newer now, so no copy is made and the debug log says
				// so.
				Assert.False(launcher.CopyMasterToMyDocuments(master));
				Assert.Contains(_debug, m => m.Contains("copy required: False"));
			}
			finally
			{
				// Both the temporary master and the copied folder are deleted, even when an
				// assertion fails.
				Directory.Delete(Path.Combine(Path.GetTempPath(), sub), true);
				if (Directory.Exists(Path.Combine(personal, sub)))
					Directory.Delete(Path.Combine(personal, sub), true);
			}
		}

		[Fact]
		public void FrontPanelTypeFollowsTheAttachedUsbDevices()
		{
			// no Keysight front panel (VID 0957) is attached to this machine: neither type is found
			Assert.False(LauncherUtils.IsSassiFp());
			Assert.False(LauncherUtils.IsSoftkeyFp());
		}
	}
}
