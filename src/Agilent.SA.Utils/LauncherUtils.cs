using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using Agilent.SA.InstInterfaces;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;

namespace Agilent.SA.Utils
{
    /// <summary>Encapsulates functionality for LaunchXSA.exe and LaunchModularSA.exe.
    /// </summary>
    public class LauncherUtils : IDisposable
    {
        #region External Depenencies
        /// <summary>
        /// SilentlyCloseXSA uses this to post a message to xSA's main window before asking the
        /// window to close. SetLastError keeps the Win32 error readable through
        /// Marshal.GetLastWin32Error after a failed call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessageA", SetLastError = true)]
        public static extern bool PostMessage(IntPtr handleWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        #endregion

        #region Public Types
        public delegate void LogEventDelegate(string message, string context, TraceLevel messageType, VerbosityLevel verbosityLevel);
        public delegate void ReportStatusDelegate(string message);
        #endregion

        #region Public Constants
        public const string LaunchXSAProcessName = "LaunchXSA.exe";
        public const string LaunchModularSAProcessName = "LaunchModularSA.exe";
        public const string XSAProcessName = "Agilent.SA.xSA.exe";
        public const string MyDocumentsMaster = "My Documents Master";
        public const string ConfigAppsProcessName = "ConfigureApplications.exe";
        public const string ConfigAppsWrapperProcessName = "ConfigureApplicationsWrapper.exe";

        /// <summary>
        /// Adds /Process, /Stagger and /o to the shared utility arguments. Arguments that match
        /// nothing stay in UnknownArgs, and RunSA forwards them to xSA.
        /// </summary>
        public class CmdLineArgs : UtilityExeCmdLineArgs
        {
            #region private data
            private ProcessArgumentDefinition _processConfigArg = new LauncherUtils.CmdLineArgs.ProcessArgumentDefinition();
            /// <summary>
            /// The default stagger is 20 ms. RunMultipleSA adds it up per launch, so the third
            /// selected configuration starts with a 40 ms delay.
            /// </summary>
            private IntArgumentDefinition _launchStaggerMs = new IntArgumentDefinition("Stagger", "Stagger multiple process startup, time in milliseconds", "[/Stagger:<time>]", 20, null, false, true);
            /// <summary>
            /// The default is 2000 ms. RunMultipleSA lowers it by the time spent waiting for the My
            /// Documents copy, and OverlapWithXSA sleeps it.
            /// </summary>
            private IntArgumentDefinition _overlapWithXsaMs = new IntArgumentDefinition("o", "Overlap with xSA (give xSA splash screen time to show up)", "[/o:<overlap ms>]", 2000, null, false, false);
            #endregion
            #region ctor
            public CmdLineArgs(string[] args)
                : base(args)
            {
            }
            #endregion
            #region overrides
            protected override void CreateParseTable()
            {
                // Base arguments are registered first, then the launcher's own.
                base.CreateParseTable();
                AddToParseTable(_processConfigArg);
                AddToParseTable(_launchStaggerMs);
                AddToParseTable(_overlapWithXsaMs);
            }
            #endregion
            #region accessors
            /// <summary>
            /// This returns the live dictionary, not a copy, so changes made by a caller change the
            /// parsed argument itself.
            /// </summary>
            public Dictionary<string, bool> ProcessConfigurations
            {
                get { return _processConfigArg.Value; }
            }
            public bool HasProcessArgument
            {
                get { return _processConfigArg.ArgumentPresent; }
            }
            public int LaunchStaggerMs
            {
                get { return _launchStaggerMs.Value; }
            }
            /// <summary>
            /// The setter lets RunMultipleSA shorten the overlap after waiting for the copy.
            /// </summary>
            public int OverlapWithXsaMS
            {
                get { return _overlapWithXsaMs.Value; }
                set { _overlapWithXsaMs.Value = value; }
            }
            #endregion

            #region class ProcessArgumentDefinition
            /// <summary>
            /// Maps each enabled process configuration name to whether it should be launched.
            /// Without /Process every enabled name stays true; with it, only the listed names are
            /// true.
            /// </summary>
            private class ProcessArgumentDefinition : ArgumentDefinitionBase
            {
                #region private data
                private bool _argPresent = false;
                private Dictionary<string, bool> _processConfigList = new Dictionary<string, bool>();
                #endregion
                #region ctor
                public ProcessArgumentDefinition()
                    : base("Process", "List of sub-instrument/module processes to launch. List is of form: <name1>|<name2>", "[/Process:<list>]", new string[] { "Module" }, true, true)
                {
                    _processConfigList.Clear();
                    IxSAConfiguration _enabledConfigurationManager = InstrumentServiceProvider.GetService<IxSAConfiguration>();
                    // Without the configuration service the list stays empty, so no configuration
                    // is selected and nothing is launched.
                    if (_enabledConfigurationManager == null) { return; }
                    // all enabled process configurations start out selected
                    IEnumerable<string> procConfigList = _enabledConfigurationManager.GetEnabledConfigurationNames();
                    // Dictionary.Add throws ArgumentException if the service reports the same name
                    // twice.
                    foreach (string item in procConfigList)
                    {
                        _processConfigList.Add(item, true);
                    }
                }
                #endregion
                #region accessors
                protected override bool ParseArgumentData(ArgumentData argData, List<ArgumentParseError> errorList)
                {
                    IxSAConfiguration _enabledConfigurationManager = InstrumentServiceProvider.GetService<IxSAConfiguration>();
                    // Returns false without adding an error and without marking the argument as
                    // present.
                    if (_enabledConfigurationManager == null) { return false; }

                    // Test to see if the process configuration name is loaded. 
                    // If so, enable it, else add it to the unknown args list.
                    _argPresent = true;
                    bool retval = true;
                    // Values are overwritten through a copy of the keys, so the loop never writes
                    // into the dictionary it is enumerating.
                    List<string> configNames = new List<string>(_processConfigList.Keys);
                    // Clearing every flag first makes /Process an exact selection: any name not
                    // listed ends up false.
                    foreach (string configName in configNames)
                    {
                        _processConfigList[configName] = false;
                    }

                    StringBuilder strUnprocessed = new StringBuilder();
                    // Names are matched with the default ordinal, case-sensitive comparer, so a
                    // name that differs only in case is reported as unknown. Known names in the
                    // same list are still selected even when others are unknown.
                    foreach (string cfgName in argData.Parameters)
                    {
                        if (_processConfigList.ContainsKey(cfgName))
                        {
                            _processConfigList[cfgName] = true;
                        }
                        else
                        {
                            if (strUnprocessed.Length > 0) { strUnprocessed.Append(", "); }
                            strUnprocessed.Append(cfgName);
                        }
                    }

                    // All unknown names go into one error, listed comma-separated, such as "A, B".
                    if (strUnprocessed.Length > 0)
                    {
                        // Configuration name not found, add to unknown args list
                        retval = false;
                        string msg =
                            "contains unknown or disabled process configurations: " + Environment.NewLine + "  " + strUnprocessed.ToString();
                        errorList.Add(new ArgumentParseError(argData, EventLogEntryType.Error, msg));
                    }

                    return retval;
                }
                /// <summary>
                /// Formats the list as name=Y/N pairs in dictionary order, for example A=Y,B=N.
                /// </summary>
                public override string ValueAsString
                {
                    get
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (KeyValuePair<string, bool> kvp in _processConfigList)
                        {
                            if (sb.Length > 0) { sb.Append(","); }
                            sb.Append(kvp.Key);
                            sb.Append("=");
                            sb.Append((kvp.Value == true) ? "Y" : "N");
                        }
                        return sb.ToString();
                    }
                }
                public Dictionary<string, bool> Value
                {
                    get { return _processConfigList; }
                }
                public bool ArgumentPresent
                {
                    get { return _argPresent; }
                }
                #endregion
            }
            #endregion
        }
        #endregion

        public enum VerbosityLevel
        {
            Low,
            Medium,
            High
        }

        public enum ShowMessageBoxType
        {
            OkCancel,
            OkError
        }
        /// <summary>
        /// Returning false cancels the operation that asked. With no handler attached, the launcher
        /// proceeds as if OK had been chosen.
        /// </summary>
        public delegate bool ShowMessageBoxDelegate(string errMsg, string prompt, ShowMessageBoxType boxType);

        #region Public Events
        /// <summary>analogous to Console.WriteLine
        /// </summary>
        public ReportStatusDelegate StatusTextEvent;
        /// <summary>
        /// Receives a timestamped message plus a thread description; see ReportDebugStatus.
        /// </summary>
        public LogEventDelegate DebugStatusEvent;
        public ShowMessageBoxDelegate ShowMessageBoxEvent;
        #endregion

        /// <summary>
        /// Non-null from the moment XCOPY starts until CopyMasterToMyDocumentsWaitForCompletion or
        /// Dispose releases it. It also serves as the "copy in progress" flag.
        /// </summary>
        private Process _copyMyDocumentsProcess;

        #region Public Methods
        public bool CopyMasterToMyDocumentsInProcess
        {
            get
            {
                return (_copyMyDocumentsProcess != null);
            }
        }
        /// <summary>
        /// Starts an XCOPY of the master folder into My Documents and returns without waiting for
        /// it. Returns true if a copy was started or one is already running. Returns false if the
        /// source is missing, if My Documents can neither be found nor created, or if no copy is
        /// required. A folderReadyTimeout below zero means 10 minutes; zero means a single check.
        /// </summary>
        public bool CopyMasterToMyDocuments(string srcDir, int folderReadyTimeout = -1)
        {
            if (_copyMyDocumentsProcess != null)
            {
                ReportDebugStatus("CopyMasterToMyDocuments() already in process", TraceLevel.Warning, VerbosityLevel.Low);
                return true;
            }

            DateTime tStart = DateTime.Now;
            ReportDebugStatus("copying My Documents Master ...", TraceLevel.Info, VerbosityLevel.Medium);

            // make sure source directory is valid and ready for access..
            if (!Directory.Exists(srcDir))
            {
                ReportDebugStatus(string.Format("CopyMasterToMyDocuments() cannot find 'My Documents Master' folder: '{0}'", srcDir), TraceLevel.Warning, VerbosityLevel.Low);
                return false;
            }

            // Get destination directory path for 'My Documents' folder
            string myDocsPath = string.Empty;

            // Key off folderReadyTimeout to determine fresh boot vs Launcher-initiated copy
            if (folderReadyTimeout < 0)
            {
                folderReadyTimeout = 10 * 60 * 1000; // 10 mins
            }

            // scan for 'My Documents' folder, waiting for it to become available for a little while..
            // Hardware scans have been observed to report the end of their scan even while the OS is still cranking away
            // setting up the user account.
            DateTime terminateWait = DateTime.Now.AddMilliseconds(folderReadyTimeout);
            bool foundMyDocs = false;
            // The folder is polled once a minute. With 90000 ms it is checked at about 0 s and 60
            // s, and the loop ends after the second sleep at about 120 s. With a timeout of 0 it
            // is checked once and the loop does not sleep.
            do
            {
                myDocsPath = GetPersonalFolder();
                if (Directory.Exists(myDocsPath))
                {
                    foundMyDocs = true;
                    break;
                }
                if (folderReadyTimeout > 0)
                {
                    System.Threading.Thread.Sleep(1000 * 60); // wait 1 minute
                }
            } while (DateTime.Now < terminateWait);

            // Once the wait is over, the folder is created here, and on success the copy goes into
            // the new, empty folder.
            if (!foundMyDocs)
            {
                string warningMessage =
                    string.Format("could not find user's 'My Documents' folder:'{0}' even after waiting for {1} ms.{2}",
                    myDocsPath, folderReadyTimeout, Environment.NewLine);

                // If not found, create 'My Documents' folder.
                {
                    try
                    {
                        Directory.CreateDirectory(myDocsPath);
                    }
                    catch (Exception exc)
                    {
                        ReportDebugStatus(warningMessage +
                            "The re-creation attempt failed with the following exception:" + Environment.NewLine + exc.ToString(),
                            TraceLevel.Error, VerbosityLevel.Medium);
                        return false;
                    }
                    // Existence is confirmed again before the copy is allowed to start.
                    if (Directory.Exists(myDocsPath))
                    {
                        ReportDebugStatus(warningMessage +
                            "The re-creation attempt succeeded.",
                            TraceLevel.Warning, VerbosityLevel.Medium);
                    }
                    else
                    {
                        ReportDebugStatus(warningMessage +
                            "The re-creation attempt failed without exception.",
                            TraceLevel.Error, VerbosityLevel.Medium);
                        return false;
                    }
                }
            }

            // check to see if the copy is required... fresh installs will always need one.
            if (!CopyOfMasterRequired(srcDir, myDocsPath))
            {
                // A copy that is not needed also returns false, so false does not always mean an
                // error.
                return false;
            }

            // Create new process to perform the copying...

            // Setup the process instance...
            ProcessStartInfo psi = new ProcessStartInfo();			// Create ProcesStartInfo object.
            psi.FileName = "XCOPY.exe";							// Executable or other system resource path.
            psi.RedirectStandardInput = false;
            psi.RedirectStandardOutput = false;
            psi.RedirectStandardError = false;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;

            // according to Microsoft:
            //  Usage: XCOPY source [destination] [/A | /M] [/D[:date]] [/P] [/S [/E]] [/V] [/W]
            //                    [/C] [/I] [/Q] [/F] [/L] [/G] [/H] [/R] [/T] [/U]
            //                    [/K] [/N] [/O] [/X] [/Y] [/-Y] [/Z] [/B] [/J] [/EXCLUDE:file1[+file2][+file3]...]

            // ... prefer /E over /S because /S won't copy empty directories
            // ... /H,/R, and /K specify special handling for hidden files, read-only files, and file attributes
            // ... /C , continues copying even if errors occur
            // ... /I , treats the destination as a diretory even if it doesn't exist
            // ... /Y, don't prompt even if file already exists at the destination
            // ... /E, copy sub-directories, even empty ones
            string delim = "\"";
            // Both paths are wrapped in double quotes so a path containing spaces stays one
            // argument.
            string args = "/S /E /C /I /H /R /K /Y " + delim + srcDir + delim + " " + delim + myDocsPath + delim;
            psi.Arguments = args;	// Set the command line arguments.		

            // The process is not waited on here. CopyMasterToMyDocumentsWaitForCompletion must
            // collect the exit code and release the handle.
            _copyMyDocumentsProcess = new Process();			// Instantiate a process.

            // run at normal priority
            _copyMyDocumentsProcess.StartInfo = psi;			// Set process start info.
            _copyMyDocumentsProcess.Start();					// Start the process.
            // PriorityClass can only be set on a started process, so this must come after Start().
            _copyMyDocumentsProcess.PriorityClass = ProcessPriorityClass.Normal;

            TimeSpan elapsed = DateTime.Now - tStart;
            // The elapsed time covers only the checks and the process start; XCOPY is still
            // running at this point.
            ReportDebugStatus(string.Format("CopyMasterToMyDocuments() complete, elapsed time: {0} seconds, started {1} {2}", elapsed.TotalSeconds.ToString("0.000"), _copyMyDocumentsProcess.ProcessName, psi.Arguments), TraceLevel.Info, VerbosityLevel.Low);

            // Always true here, since the field was just assigned.
            return (_copyMyDocumentsProcess != null);
        }
        private static string GetPersonalFolder()
        {
            // DoNotVerify returns the path without checking that the folder exists; the caller's
            // loop does that check.
            return SaveRecallHelper.GetPersonalFolder(Environment.SpecialFolderOption.DoNotVerify);
        }
        private bool CopyOfMasterRequired(string srcDir, string dstDir)
        {
            DateTime tStart = DateTime.Now;
            ReportDebugStatus("CopyOfMasterRequired() starting ...", TraceLevel.Verbose, VerbosityLevel.Medium);

            // Try a shortcut - just compare last write times between named directories and the
            // most recently updated file in each.  If anyone writes to these folders after a install, 
            // their changes are overwritten... I don't think we care about the extra files.
            int dirChecked = 0;
            int filesChecked = 0;
            // The counters report only the work done before the first difference stops the scan.
            bool copyRequired = DirectoryNeedsCopy(new DirectoryInfo(srcDir), new DirectoryInfo(dstDir), ref dirChecked, ref filesChecked);

            TimeSpan elapsed = DateTime.Now - tStart;
            ReportDebugStatus(string.Format("CopyOfMasterRequired() done, elapsed: {0} sec, {1} dirs, {2} files, copy required: {3}", elapsed.TotalSeconds.ToString("0.000"), dirChecked, filesChecked, copyRequired), TraceLevel.Verbose, VerbosityLevel.Low);

            return copyRequired;
        }

        /// <summary> Determines if the exact directory path exists, whether it contains the same files. 
        /// </summary>
        /// <param name="srcDirectory">Source directory, the one we're going to copy.</param>
        /// <param name="dstDirectory">Destination directory, the one we will copy to.</param>
        /// <returns>true if not equivalent or if dstDirectory doesn't exist</returns>
        private bool DirectoryNeedsCopy(DirectoryInfo srcDirectory, DirectoryInfo dstDirectory, ref int directoriesChecked, ref int filesChecked)
        {
            // A missing source means there is nothing to copy; a missing destination always needs
            // a copy.
            if (srcDirectory == null) { return false; }
            if (dstDirectory == null) { return true; }

            directoriesChecked++;

            // If the source folder is more recent than the destination, then the copy is required.
            if (srcDirectory.LastWriteTimeUtc > dstDirectory.LastWriteTimeUtc) { return true; }

            // check to see if there are any directories in the source that are missing from the destination

            DirectoryInfo[] srcSubdirs = srcDirectory.GetDirectories();
            DirectoryInfo[] dstSubdirs = dstDirectory.GetDirectories();

            // check each source subdirectory to have a counterpart in the destination, and drill deeper
            foreach (DirectoryInfo srcDir in srcSubdirs)
            {
                // find source directory in destination
                string name = srcDir.Name;
                DirectoryInfo matchingDst = null;
                foreach (DirectoryInfo dir in dstSubdirs)
                {
                    // Ordinal, case-sensitive compare, so a destination folder that differs only
                    // in case counts as missing and forces a copy.
                    if (dir.Name.Equals(name))
                    {
                        matchingDst = dir;
                        break;
                    }
                }
                if (matchingDst == null) { return true; } // copy required because this name doesn't match at the destination

                // drill down to compare sub-directories, exit as early as possible
                if (DirectoryNeedsCopy(srcDir, matchingDst, ref directoriesChecked, ref filesChecked))
                {
                    // if subfolders don't match up, then the copy is required
                    return true;
                }
            }

            // now that directory names match up, check the counts of the files in each.
            FileInfo[] srcFiles = srcDirectory.GetFiles();
            FileInfo[] dstFiles = dstDirectory.GetFiles();

            // if the src has more files than the destination, then copy is required
            if (srcFiles.Length > dstFiles.Length)
            {
                return true;
            }

            // now check to see if files names match up..
            // using a dictionary from name to fileinfo for constant time lookup... otherwise the compare is n^2...
            Dictionary<string, FileInfo> dstFilesDictionary = new Dictionary<string,FileInfo>(dstFiles.Length * 2);
            foreach (FileInfo fi in dstFiles)
            {
                if (fi != null)
                {
                    dstFilesDictionary.Add(fi.Name, fi);
                }
            }
            foreach (FileInfo srcFile in srcFiles)
            {
                filesChecked++;
                // If the destination is missing this source file, copy is required...
                if (!dstFilesDictionary.ContainsKey(srcFile.Name))
                {
                    return true;
                }
                // ..or if its a different version...
                if (srcFile.LastWriteTimeUtc != dstFilesDictionary[srcFile.Name].LastWriteTimeUtc)
                {
                    // Any difference in write time counts, including a destination file newer than
                    // the source, so such files get overwritten.
                    return true;
                }
            }
            return false;
        }

        /// <summary>Wait for the master directory to copy to the target
        /// </summary>
        /// <returns>milliseconds spent waiting, 0 if no copy was in process</returns>
        public int CopyMasterToMyDocumentsWaitForCompletion()
        {
            if (_copyMyDocumentsProcess == null) return 0;

            DateTime tStart = DateTime.Now;
            ReportDebugStatus(string.Format("CopyMasterToMyDocumentsWaitForCompletion() waiting for {0} ...", _copyMyDocumentsProcess.ProcessName), TraceLevel.Verbose, VerbosityLevel.Medium);
            FireStatusTextEvent("Updating My Documents setup ...");

            // Wait for the process to terminate.
            _copyMyDocumentsProcess.WaitForExit();

            string delim = Environment.NewLine;
            // These properties are read before Dispose, because they cannot be read once the
            // object is disposed.
            string query = "Program=" + _copyMyDocumentsProcess.StartInfo.FileName + delim +
                "Arguments=" + _copyMyDocumentsProcess.StartInfo.Arguments + delim +
                "UserProcessorTime=" + _copyMyDocumentsProcess.UserProcessorTime + delim +
                "TotalProcessorTime=" + _copyMyDocumentsProcess.TotalProcessorTime;
            // A non-zero XCOPY exit code is only logged; the caller is not told.
            if (_copyMyDocumentsProcess.ExitCode == 0)
            {
                string msg = "WaitForProcessExit() Successful" + delim + query + delim + "ExitCode=0";
                ReportDebugStatus(msg, TraceLevel.Verbose, VerbosityLevel.High);
            }
            else
            {
                string msg = "WaitForProcessExit() Failed" + delim + query + delim +
                    "ExitCode=" + _copyMyDocumentsProcess.ExitCode.ToString();
                ReportDebugStatus(msg, TraceLevel.Warning, VerbosityLevel.Low);
            }
            _copyMyDocumentsProcess.Dispose();
            _copyMyDocumentsProcess = null;

            TimeSpan elapsed = DateTime.Now - tStart;
            ReportDebugStatus(string.Format("CopyMasterToMyDocumentsWaitForCompletion() complete, elapsed time: {0} seconds", elapsed.TotalSeconds.ToString("0.000")), TraceLevel.Verbose, VerbosityLevel.Low);

            return (int)elapsed.TotalMilliseconds;
        }

        /// <summary>
        /// Only configurations marked true are checked. Returns false only when the user cancels
        /// the prompt, and silent skips the prompt. Each running configuration is closed, killed if
        /// needed, then given an extra second.
        /// </summary>
        public bool KillRunningXSA(bool silent, Dictionary<string, bool> processConfigList)
        {
            // make a list of running XSA processes so we can display their names to the user
            List<string> runningXsaProcs = new List<string>();
            foreach (string procName in processConfigList.Keys)
            {
                if (!processConfigList[procName]) { continue; }
                if (SingleApplication.IsAlreadyRunning(XSAProcessName, procName, false, true))
                {
                    runningXsaProcs.Add(procName);
                }
            }

            // With no ShowMessageBoxEvent handler, the prompt counts as OK and termination goes
            // ahead.
            if (!silent && runningXsaProcs.Count > 0)
            {
                string errMsg;
                string prompt;
                if (runningXsaProcs.Count == 1)
                {
                    errMsg = "An instance of " + SingleApplication.GetProcConfigDisplayName(XSAProcessName, runningXsaProcs[0]) + " is already running. " + Environment.NewLine;
                    prompt = "Click OK to terminate it and start a new instance.";
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (string item in runningXsaProcs)
                    {
                        sb.Append("   ");
                        sb.AppendLine(SingleApplication.GetProcConfigDisplayName(XSAProcessName, item));
                    }
                    errMsg = "The following instances of xSA are already running:" + Environment.NewLine + sb.ToString();
                    prompt = "Click OK to terminate these and start new instances.";
                }
                bool _continue = FireShowMessageBox(errMsg, prompt, ShowMessageBoxType.OkCancel);
                if (!_continue)
                {
                    return false;
                }
            }

            if (runningXsaProcs.Count > 0)
            {
                foreach (string procName in runningXsaProcs)
                {
                    string logErrMsg = "An instance of " + SingleApplication.GetProcConfigDisplayName(XSAProcessName, procName) + " is already running. " + Environment.NewLine;

                    // retry the termination up to 30 times
                    int cBackOff = 30;
                    if (silent)
                    {
                        ReportDebugStatus(string.Format("silently terminating xSA - {0}...", procName), TraceLevel.Warning, VerbosityLevel.Low);
                        Agilent.SA.SystemInternal.MessageLogger.Instance.Publish(
                            "LauncherUtils::KillRunningXSA, " + logErrMsg + "Attempting to silently kill process.",
                            EventLogEntryType.Warning);
                    }
                    else
                    {
                        ReportDebugStatus(string.Format("terminating xSA - {0}...", procName), TraceLevel.Warning, VerbosityLevel.Low);
                        Agilent.SA.SystemInternal.MessageLogger.Instance.Publish(
                            "LauncherUtils::KillRunningXSA, " + logErrMsg + "User has manually selected 'Ok' to kill other instances.",
                            EventLogEntryType.Warning);
                    }

                    // Repeats only while TerminateProcess reports a graceful close. A pass that
                    // finds no match, or that had to kill, returns false and ends the loop. A
                    // typical case is one graceful close, a 250 ms pause, then one empty scan.
                    // There are at most 30 passes.
                    for (int i = 0; i < cBackOff && TerminateProcess(XSAProcessName, procName); i++)
                    {
                        System.Threading.Thread.Sleep(250);
                    }

                    // sleep an extra second to give OS time to clean up
                    System.Threading.Thread.Sleep(1000);
                }
            }

            return true;
        }
        /// <summary>Terminates the matching processes.
        /// Return true if the last matching process was closed gracefully.
        /// Return false if no process qualified for termination, the process list could not be read, or a graceful close failed.
        /// </summary>
        private static bool TerminateProcess(string exeName, string procName)
        {
            // Processes are looked up by name without the extension.
            string name = Path.GetFileNameWithoutExtension(exeName);
            bool terminateSuccessful = false;
            Process[] p;
            try
            {
                p = SingleApplication.GetProcessesByName(name);
            }
            catch (Exception exc)
            {
                Agilent.SA.SystemInternal.MessageLogger.Instance.PublishException(
                    "LauncherUtils::TerminateProcess, failed to get process list for: " + exeName, exc);
                return false;
            }

            string friendlyProcessDisplayName = SingleApplication.GetProcConfigDisplayName(procName);

            foreach (Process pm in p)
            {
                // Skips processes that ended before the scan reached them.
                if (pm.HasExited) { continue; }

                if (string.IsNullOrEmpty(friendlyProcessDisplayName) || (pm.MainWindowHandle == IntPtr.Zero ? SingleApplication.RunsProcConfig(pm, procName) : string.IsNullOrEmpty(pm.MainWindowTitle)) ||
                    pm.MainWindowTitle.Contains(friendlyProcessDisplayName))
                {
                    // attempt to gracefully close instead!
                    Agilent.SA.SystemInternal.MessageLogger.Instance.Publish(
                        string.Format("LauncherUtils::TerminateProcess, terminating process #{0}, '{1}'", pm.Id, pm.MainWindowTitle),
                        EventLogEntryType.Warning);

                    // in real life we aren't graceful with Kill() and so we sometimes leak the shared memory
                    // we've encountered trapped exceptions, process-never-exited exceptions, failed to terminate exceptions.
                    terminateSuccessful = SilentlyCloseXSA(pm);
                    // Kill is used only after the graceful close has timed out. A failed kill is
                    // logged and the scan continues.
                    if (!terminateSuccessful)
                    {
                        try
                        {
                            pm.Kill();
                        }
                        catch (Exception exc)
                        {
                            string errMsg = string.Format("LauncherUtils::TerminateProcess, failed to kill {0} process #{1}, '{2}'",
                                exeName, pm.Id, pm.MainWindowTitle);
                            Agilent.SA.SystemInternal.MessageLogger.Instance.PublishException(errMsg, exc);
                        }
                    }
                }
            }

            return terminateSuccessful;
        }
        /// <summary>
        /// Posts a message, asks the main window to close, then polls every 100 ms for up to
        /// timeoutSec; that is 600 polls with the 60 s default. Returns true once the process is
        /// gone and false on timeout. The process is not killed here.
        /// </summary>
        private static bool SilentlyCloseXSA(Process proc, int timeoutSec = 60)
        {
            // Post a close request to the main window and ask it to close,
            // then give the process up to timeoutSec seconds to exit on its own.
            IntPtr hWnd = IntPtr.Zero;
            try
            {
                int procId = proc.Id;
                bool handled = true;
                hWnd = proc.MainWindowHandle;
                try { handled &= (PostMessage(hWnd, 0x8010, IntPtr.Zero, IntPtr.Zero)); }
                catch (Exception) { handled = false; } // no user32 (Mono): CloseMainWindow and Kill end it
                // CloseMainWindow is attempted even when the posted message failed.
                handled &= proc.CloseMainWindow();
                DateTime timeout = DateTime.Now.AddSeconds(timeoutSec);
                while (timeout > DateTime.Now)
                {
                    bool terminated = false;
                    System.Threading.Thread.Sleep(100);
                    try
                    {
                        // does not throw NullReferenceException even if process has terminated, so we have to catch a different set of exceptions
                        proc.Refresh();
                        if (proc.HasExited) { return true; }
                    }
                    catch
                    {
                        // element not found exception will be thrown after the process terminates.
                        terminated = true;
                    }
                    // Refresh threw, so the exit is confirmed by looking up the id. If the id
                    // still resolves, polling continues until the timeout.
                    if (terminated)
                    {
                        try
                        {
                            // if called after terminate, this will throw an exception
                            Process proc2 = Process.GetProcessById(procId);
                        }
                        catch
                        {
                            return true;
                        }
                    }
                }
            }
            finally
            {
                hWnd = IntPtr.Zero;
            }
            return false;
        }

        /// <summary>
        /// Launches every selected configuration with a growing delay, for example 0, 20 and 40 ms
        /// for three selections at the default stagger. Returns the result of the last launch only,
        /// or false if nothing is selected.
        /// </summary>
        public bool RunMultipleSA(CmdLineArgs args, Dictionary<string, bool> processConfigList)
        {
            bool retVal = false;
            bool firstTime = true;
            int launchDelayMs = 0;

            foreach (string procName in processConfigList.Keys)
            {
                if (!processConfigList[procName])
                {
                    continue;
                }

                if (firstTime)
                {
                    firstTime = false;
                }
                else
                {
                    // stagger the startup of each subsequent process
                    launchDelayMs += args.LaunchStaggerMs;
                }

                string friendlyProcessDisplayName = SingleApplication.GetProcConfigDisplayName(procName);
                string status = string.IsNullOrEmpty(friendlyProcessDisplayName) ?
                    "Starting instrument main process ..." :
                    string.Format("Starting {0} configuration's main process ...", friendlyProcessDisplayName);
                FireStatusTextEvent(status);

                retVal = RunSA(args, launchDelayMs, procName);
            }

            // The copy is waited for only after all launches have started, and the wait is taken
            // off the overlap. A 2000 ms overlap with a 1500 ms wait leaves 500 ms; a 2500 ms wait
            // leaves 0.
            if (CopyMasterToMyDocumentsInProcess)
            {
                int wait = CopyMasterToMyDocumentsWaitForCompletion();

                // Reduce the next overlap time by the amount of time for the wait
                args.OverlapWithXsaMS -= wait;
                if (args.OverlapWithXsaMS < 0) args.OverlapWithXsaMS = 0;
            }

            return retVal;
        }
        /// <summary>
        /// Forwards the unrecognized arguments first, then /LaunchDelay, then /Process, separated
        /// by spaces, for example "/X /LaunchDelay:40 /Process:cfgA". The delay is added only when
        /// positive, and /Process only when a name is given. In simulate mode nothing is started
        /// and true is returned.
        /// </summary>
        public bool RunSA(CmdLineArgs args, int launchDelay = 0, string procConfigName = null)
        {
            LaunchInProcess = true;

            bool launched = false;

            // pass any argument we didn't recognize on to xSA, aspecially CDF arguments for the standard SA case
            StringBuilder sb = new StringBuilder();
            foreach (ArgumentData argDatum in args.UnknownArgs)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(argDatum.RawData);
            }

            // Add a delay before launching, only if requested.
            // xSA loads some plugins that must do a self-device-search at load time. If
            // multiple process type are starting up, their startup overlap risks launching multiple
            // device selection panels in the GUI ... not the initial experience we want.
            if (launchDelay > 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append("/LaunchDelay:" + launchDelay.ToString());
            }

            // override process configuration name if specified
            if (!string.IsNullOrEmpty(procConfigName))
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append("/Process:");
                sb.Append(procConfigName);
            }

            // This string is used only in log messages; the process is started from xsaPath with
            // the argument string alone.
            string exeLaunchString = string.Format("{0} {1}", XSAProcessName, sb.ToString());

            if (args.Simulate)
            {
                ReportDebugStatus(string.Format("RunSA({0}) simulation mode, skipping actual launch of xSA process", exeLaunchString),
                    TraceLevel.Info, VerbosityLevel.Low);
                launched = true; // behave as if we launched
                return launched;
            }

            DateTime tStart = DateTime.Now;
            ReportDebugStatus(string.Format("RunSA({0}) starting {1}", SingleApplication.GetProcConfigDisplayName(procConfigName), exeLaunchString),
                TraceLevel.Info, VerbosityLevel.Low);

            try
            {
                // get path of selected configuration or default if no process config specified
                string defaultPath = System.Windows.Forms.Application.StartupPath;
                string path;
                // Looks up the firmware folder for the configuration's family, with the launcher's
                // own startup folder passed as the default.
                RegHelper.TryGetKeyValue(RegistryKeys.OneKey_PathTree,
                    "FirmwarePath",
                    SingleApplication.GetProcConfigFamilyName(procConfigName), out path, defaultPath, false);
                string xsaPath = Path.Combine(path, XSAProcessName);

                if (!File.Exists(xsaPath))
                {
                    ReportDebugStatus("RunSA() failed, xSA excutable not found", TraceLevel.Info, VerbosityLevel.Low);
                    string errMsg =
                        "Failed to launch Agilent.SA.xSA.exe." + Environment.NewLine +
                        "File does not exist: " + xsaPath;
                    // The message box result is not used; the launch is reported as failed either
                    // way.
                    FireShowMessageBox(errMsg, string.Empty, ShowMessageBoxType.OkError);
                    launched = false;
                    return launched;
                }

                ProcessStartInfo psInfo = new ProcessStartInfo(xsaPath, sb.ToString());
                Process newProc = new Process();
                newProc.StartInfo = psInfo;
                newProc.Start();
                // Disposing releases only the handle; the started xSA keeps running.
                newProc.Dispose();

                launched = true;
                return launched;
            }
            catch (Exception exc)
            {
                string errMsg =
                    "Failed to launch Agilent.SA.xSA.exe." + Environment.NewLine + exc.Message;
                FireShowMessageBox(errMsg, string.Empty, ShowMessageBoxType.OkError);
                launched = false;
                return launched;
            }
            finally
            {
                LaunchInProcess = false;

                TimeSpan elapsed = DateTime.Now - tStart;
                ReportDebugStatus(string.Format("RunSA({0}) complete, launch {1}, elapsed time: {2} seconds",
                    SingleApplication.GetProcConfigDisplayName(procConfigName),
                    launched ? "succeeded" : "failed",
                    elapsed.TotalSeconds.ToString("0.000")), TraceLevel.Info, VerbosityLevel.Low);
            }
        }
        /// <summary>
        /// Set when RunSA starts, and cleared in its finally block once a launch attempt has run.
        /// </summary>
        public bool LaunchInProcess { get; private set; }

        /// <summary>
        /// True when WMI reports a HID device with this vendor and product id.
        /// </summary>
        public static bool IsSassiFp()
        {
            const ushort AgilentVid = 0x0957;
            const ushort SassiFpPid = 0xdd18;

            return WMIQuery.Instance.GetHidConnected(AgilentVid, SassiFpPid);
        }

        /// <summary>
        /// Either of the two product ids counts.
        /// </summary>
        public static bool IsSoftkeyFp()
        {
            const ushort AgilentVid = 0x0957;
            const ushort SoftkeyFpPid1 = 0x210a;
            const ushort SoftkeyFpPid2 = 0x220a;

            return WMIQuery.Instance.GetHidConnected(AgilentVid, SoftkeyFpPid1) ||
                   WMIQuery.Instance.GetHidConnected(AgilentVid, SoftkeyFpPid2);
        }

        /// <summary>
        /// Waits for any xSA process to appear, for at most OverlapWithXsaMS, then always sleeps a
        /// further OverlapWithXsaMS. With the 2000 ms default that totals up to about 4000 ms. An
        /// xSA already running from an earlier launch ends the wait at once. If nothing was
        /// launched, or in simulate mode, only the fixed sleep runs.
        /// </summary>
        public void OverlapWithXSA(bool launched, CmdLineArgs args)
        {
            DateTime tStart = DateTime.Now;

            if (launched && !args.Simulate)
            {
                // an xSA that exits at once never shows up: wait no longer than the overlap gives it
                while (!IsProcessRunning(XSAProcessName) && DateTime.Now < tStart.AddMilliseconds(args.OverlapWithXsaMS))
                {
                    System.Threading.Thread.Sleep(100); // poll ten times a second
                }
            }
            TimeSpan elapsed = DateTime.Now - tStart;

            System.Threading.Thread.Sleep(args.OverlapWithXsaMS);
            ReportDebugStatus(string.Format("Waited for xSA to show up, elapsed time: {0} seconds; overlapping an additional {1} ms",
                elapsed.TotalSeconds.ToString("0.000"), args.OverlapWithXsaMS),
                TraceLevel.Info, VerbosityLevel.Low);
        }
        /// <summary>
        /// Matches any live process with this name, regardless of configuration. An empty name
        /// counts as running, so callers do not wait.
        /// </summary>
        private bool IsProcessRunning(string procName)
        {
            // this function lets us wait for xSA to be loaded.
            if (string.IsNullOrEmpty(procName))
            {
                return true;
            }

            procName = Path.GetFileNameWithoutExtension(procName);

            try
            {
                Process[] processes = SingleApplication.GetProcessesByName(procName);
                if (processes != null && processes.Length > 0)
                {
                    foreach (Process proc in processes)
                    {
                        try
                        {
                            // A process that has exited, or whose state cannot be read, is
                            // skipped; the next poll tries again.
                            if (!proc.HasExited)
                            {
                                return true;
                            }
                        }
                        catch
                        {
                            // race condition
                        }
                    }
                }
            }
            catch
            {
                // enumerating process names can sometimes produce exceptions under stress conditions..
                // ignore and try again later
            }
            return false;
        }
        #endregion
 
        #region Helper Methods
        /// <summary>
        /// With no handler attached, the result is true, meaning continue.
        /// </summary>
        private bool FireShowMessageBox(string errMsg, string terminatePrompt, ShowMessageBoxType msgType)
        {
            bool continueLaunch = true;
            if (ShowMessageBoxEvent != null)
            {
                continueLaunch = ShowMessageBoxEvent(errMsg, terminatePrompt, msgType);
            }
            return continueLaunch;
        }
        private void FireStatusTextEvent(string message)
        {
            if (StatusTextEvent != null)
            {
                StatusTextEvent(message);
            }
        }
        /// <summary>
        /// Does nothing when there is no subscriber. The text passed as context becomes the
        /// delegate's message, prefixed with HH:mm:ss.fff. The thread description goes into the
        /// delegate's context argument, for example "Thread ID &amp; Name: #5 (Pool) - Unknown".
        /// </summary>
        private void ReportDebugStatus(string context, TraceLevel debugOutput = TraceLevel.Info, VerbosityLevel verbosityLevel = VerbosityLevel.Low)
        {
            if (DebugStatusEvent == null) { return; }
            Thread t = Thread.CurrentThread;
            string msg = string.Format("Thread ID & Name: #{0}{1} - {2}", t.ManagedThreadId, t.IsThreadPoolThread ? " (Pool)" : "", (string.IsNullOrEmpty(t.Name) ? "Unknown" : t.Name));

            DebugStatusEvent(string.Format("{0}: {1}", DateTime.Now.ToString("HH:mm:ss.fff"), context), msg.ToString(), debugOutput, verbosityLevel);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases the handle of an unfinished copy without waiting for XCOPY or stopping it.
        /// </summary>
        public void Dispose()
        {
            if (_copyMyDocumentsProcess != null) _copyMyDocumentsProcess.Dispose();
            _copyMyDocumentsProcess = null;
        }
        #endregion
    }
}
