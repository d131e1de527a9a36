using System;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using Agilent.SA.InstInterfaces;
using Agilent.Physics;
using Agilent.SA.Utils;
using Agilent.SA.Types;
using Keysight.SA.InstConfInterfaces;
using Xsa.InstConfiguration;
using Agilent.SA.LicenseHandlerInterfaces;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using Agilent.SA.Instrument.Shared;
using Agilent.SA.Instrument.Shared.Utils;

// This class implements a similar API as the OneMeasurement.MessageLogger 

namespace Agilent.SA.SystemInternal
{
	public class MessageLogger
	{
		/// <summary>
		/// Constructs a MessagLogger
		/// </summary>
		protected MessageLogger()
		{
			MessageBoxOn();
			return;
		}

#region Message Publishing Methods
		private void MessageBoxOn()
		{
			int isMessageBoxOn = 0;
			// Only a stored value of exactly 1 turns the box on. A missing key or any other value
			// leaves the flag as it was.
			if(RegHelper.TryGetKeyValue(RegistryKeys.NonVolatile, "MessageBox", out isMessageBoxOn) &&
			   (isMessageBoxOn == 1))
			{
				_messageBox = true;
			}

			return;
		}


		/// <summary>
		/// Returns Process Config Name info
		/// </summary>
		private string GetProcConfigName()
		{
			string procConfigInfo = "";
			IxSAConfiguration isa = Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<IxSAConfiguration>();
			if (isa != null && isa.IsCurrentProcessConfigDisplayable)
			{
				// Every field, the last included, ends with a newline, so the published data
				// starts on its own line. This is empty when the configuration is not displayable.
				procConfigInfo = string.Format(@"Configuration Name: {0}{3}Model Number: {1}{3}Serial Number: {2}{3}",
					isa.CurrentProcessConfigName,  // configuration name on currently running process
					isa.ModelNumber,               // Model Number of instrument
					isa.SerialNumber,              // serial number of instrument
					Environment.NewLine
				);
			}
			return procConfigInfo;
		}

		/// <summary>
		/// Overloaded to support enumKey usage
		/// </summary>
		public void Publish(Enum key, EventLogEntryType theType)
		{
			Publish(key.ToString(), theType);
		}

		public void Publish(string key, EventLogEntryType theType) // also called internally
		{
			// Passing null explicitly selects the params overload with the_values null. That skips
			// both the substitution and the two appended newlines; an empty params array would
			// not.
			Publish(key, theType, null); return; 
		}


		/// <summary>
		/// Publishes the given text, together with process context information, to the EventLog.
		/// </summary>
		public void PublishData(string data, EventLogEntryType theType)
		{
			string memoryState = string.Empty;
			string activeAppMeas = string.Empty;
			string recentDiagActivity = string.Empty;
			string platformInfo = string.Empty;
			string systemInfo = string.Empty;
			string licenseInfo = string.Empty;
			string modules = string.Empty;
			string threads = string.Empty;

			// Precondition: data must be non-null, since EndsWith is called on it. Both the
			// platform newline and a bare "\n" count as already terminated.
			bool needsNewLine = !data.EndsWith(Environment.NewLine) && !data.EndsWith("\n");

			memoryState = GetMemoryState(needsNewLine);
			// Once a section returns text, that text already begins with a blank line, so later
			// sections must not add another. Example: data "abc" with no trailing newline starts
			// this as true; a non-empty memory state turns it false, so the application section
			// gets only its single leading newline.
			needsNewLine &= string.IsNullOrWhiteSpace(memoryState);

			activeAppMeas = GetActiveAppMeas(needsNewLine);
			needsNewLine &= string.IsNullOrWhiteSpace(activeAppMeas);

			recentDiagActivity = GetRecentDiagActivity(needsNewLine);

			if (_errGenReport)
			{
				platformInfo = GetPlatformInformation();
				systemInfo = GetSystemInfo();
				licenseInfo = GetLicenseInfo();
				threads = GetProcessThreadInformation();
				modules = GetProcessModuleInformation();
			}

			string message = GetProcConfigName() + data + memoryState + activeAppMeas +
				recentDiagActivity;
			try 
			{
				if (_errGenReport)
				{
					// The crash text is cached before the event log write, so CreateReport still
					// gets it if WriteEntry throws. It is only refreshed while _errGenReport is
					// set, so it keeps the last report produced while the flag was on.
					_errReportCrash = message + platformInfo + systemInfo + licenseInfo + threads + modules;
				}
				// Any failure while writing or showing the box is swallowed, so publishing never
				// throws back into the caller. The message box only appears if the event log write
				// succeeded.
				EventLog.WriteEntry(_source, message, theType);
				if (_messageBox)
				{
					MessageBox.Show(message);
				}

			}
			catch 
			{}

			return;
		}

		/// <summary>
		/// Print exception to the EventLog.
		/// </summary>
		public void PublishException(Exception e)
		{
			PublishException(string.Empty, e);
		}

		/// <summary>
		/// Print exception and a context header line to the EventLog.
		/// </summary>
		public void PublishException(string context, Exception e)
		{
			PublishException(context, e, EventLogEntryType.Error);
		}

		/// <summary>
		/// Print exception and a context header line to the EventLog.
		/// </summary>
		public void PublishException(string context, Exception e, EventLogEntryType logType)
		{
			if (e == null)
				return;
			StringBuilder publishString = new StringBuilder();
			if (!string.IsNullOrWhiteSpace(context))
				publishString.Append(context).Append(Environment.NewLine);
			publishString.Append(ExceptionToFormattedString(e));
			PublishData(publishString.ToString(), logType);
		}



		public static string ExceptionToFormattedString(Exception e)
		{
			if (e is AggregateException)
			{
				AggregateException ae = e as AggregateException;
				StringBuilder sb = new StringBuilder();
				// Only a top-level AggregateException is split into numbered embedded sections.
				// Each inner exception is then formatted through its own InnerException chain.
				sb.AppendFormat("[{0} with {1} embedded exceptions]", e.GetType().Name, ae.InnerExceptions.Count);
				sb.AppendLine();
				int embeddedExceptionCount = 0;
				foreach (Exception ie in ae.InnerExceptions)
				{
					++embeddedExceptionCount;
					sb.AppendLine();
					sb.AppendFormat("------ Embedded Exception #{0} ------", embeddedExceptionCount);
					sb.AppendLine();
					sb.Append(ExceptionToFormattedString(ie, string.Empty));
				}
				return sb.ToString();
			}
			else
				return ExceptionToFormattedString(e, string.Empty);
		}

		private static string ExceptionToFormattedString(Exception e, string indent)
		{
			StringBuilder sb = new StringBuilder();
			if (e != null)
			{
				IndentExceptionHeader(e, indent, sb);
				IndentStackTrace(e, indent, sb);
				IndentFusionLog(e, indent, sb);
			}
			return sb.ToString();
		}

		private static void IndentExceptionHeader(Exception e, string indent, StringBuilder sb)
		{
			try
			{
				ProcessModule module = Process.GetCurrentProcess().MainModule;
				string moduleName = module.ModuleName;
				string version = module.FileVersionInfo.FileVersion;

                sb.AppendLine();
                sb.Append(indent);
                sb.AppendLine("[Exception Location]");
				sb.Append(indent);
				sb.AppendFormat("App: {0}, FileVersion: {1}", moduleName, version);
                sb.AppendLine();
                sb.AppendLine();

                sb.AppendLine("[Exception Information]");
				int count = 1;
				while (e != null)
				{
					sb.AppendFormat("  Exception {0}: {1}", count++, e.GetType().ToString());
					sb.AppendLine();
					sb.AppendFormat("  Message:  {0}", e.Message);
					sb.AppendLine();
					sb.AppendFormat("  Source:   {0}", e.Source);
					sb.AppendLine();
					sb.AppendFormat("  Site:     {0}", e.TargetSite);
					sb.AppendLine();
					e = e.InnerException;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
		}

		private static void IndentFusionLog(Exception e, string indent, StringBuilder sb)
		{
			// Insert file load failure info
			FileNotFoundException fileNotFound = e as System.IO.FileNotFoundException;
			if (fileNotFound != null && !string.IsNullOrEmpty(fileNotFound.FusionLog))
			{
				sb.AppendLine();
				sb.Append(indent);
				sb.AppendLine("[FusionLog]");
                IndentLines(fileNotFound.FusionLog, indent, sb);
			}
			FileLoadException fileLoad = e as System.IO.FileLoadException;
			if (fileLoad != null && !string.IsNullOrEmpty(fileLoad.FusionLog))
			{
				sb.AppendLine();
				sb.Append(indent);
				sb.AppendLine("[FusionLog]");
                IndentLines(fileLoad.FusionLog, indent, sb);
			}
		}

		private static void IndentStackTrace(Exception e, string indent, StringBuilder sb)
		{
			sb.AppendLine();
			string stackTrace = e.StackTrace;
			// When the outer exception has no stack trace, the traces of its inner exceptions are
			// not printed either.
			if (string.IsNullOrEmpty(stackTrace)) 
			{
				sb.Append(indent);
                sb.AppendLine("[No StackTrace]");
				return;
			}

            sb.Append(indent);
			sb.AppendLine("[StackTrace]");
			int count = 1;
			// Numbering walks the same InnerException chain as the header section, so "Exception
			// 2" refers to the same exception in both parts.
			while (e != null)
			{
				sb.AppendFormat("Exception {0}: ", count++);
				sb.AppendLine();
				IndentLines(e.StackTrace, indent, sb);
				e = e.InnerException;
			}
		}

		static readonly char[] LineSeparators = new char[] { '\n', '\r' };

		private static void IndentLines(string multiLineString, string indent, StringBuilder sb)
		{
			if (string.IsNullOrEmpty(multiLineString))
				return;
			// RemoveEmptyEntries keeps "\r\n" pairs from producing blank lines.
			string[] lines = multiLineString.Split(LineSeparators, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				sb.Append(indent);
				sb.AppendLine(line);
			}
		}



		/// <summary>
		/// Overloaded to support enumKey usage
		/// </summary>
		public void Publish(Enum key, EventLogEntryType theType, params string[]  the_values)
		{
			Publish(key.ToString(), theType, the_values);
		}

		public void Publish(string key, EventLogEntryType theType, params string[]  the_values)
		{
			string prefix = (DiagnosticsOutputOn ? m_DiagnosticsName : m_Assembly.GetName().Name);
			string resname = ResourceName;

			ResourceManager resMgr;
			string data = string.Empty;
			try 	// avoid crash if unable to get resManager
			{
				if (!string.IsNullOrEmpty(resname))
				{
					resMgr = new ResourceManager(resname, m_Assembly);
					// GetString returns null for a key the resources lack, so the key itself
					// becomes the message text.
					data = resMgr.GetString(key) ?? key;	// data now points to the msg, or the key the resources lack
				}
				else
				{
					data = key;
				}

			}	
			catch (MissingManifestResourceException)
			{	
				// just use the key; don't crash reporting the error ;)
				data = key;
			}
			
			catch (Exception)
			{	// just use the key; don't crash reporting the error ;)
				data = key;
			}
			// Substitute the parameters into the string data.
			if (the_values != null)
			{
				// The two newlines are added whenever the_values is non-null, even for an empty
				// array. Each value replaces every occurrence of its placeholder, so "%1" is
				// replaced by the first value, "%2" by the second, and so on.
				StringBuilder  sb = new StringBuilder(data);
				sb.Append(Environment.NewLine);
				sb.Append(Environment.NewLine);
				int values_count = 1;
				// substitute the strings
				foreach (string value in the_values)
				{
					string replaceThis = "%" + values_count.ToString();
					sb.Replace(replaceThis, value);
					values_count++;
				}
				data = sb.ToString();
			}

			PublishData(data, theType);
			return;
		}
		#endregion Message Publishing

		#region Private Message Helper Functions

		/// <summary>
		/// This method returns a snapshot of the current memory state of the process.
		/// </summary>
		/// <param name="includeInitialNewLine">Control inserting a leading new line in the string.</param>
		/// <returns>String with memory state information. Empty String if no information available.</returns>
		private static string GetMemoryState(bool includeInitialNewLine)
		{
			StringBuilder sb = new StringBuilder();
			bool haveInfoToAdd = false;
			if (includeInitialNewLine)
				sb.AppendLine();		// Add another new line to granulate the Event Log message with an extra blank line.
			sb.AppendLine();
			try
			{
				System.Threading.Thread currentThread = System.Threading.Thread.CurrentThread;
				sb.AppendLine("[Process Information]");
				sb.AppendFormat("Thread ID & Name: #{0}{1} - {2}", 
					currentThread.ManagedThreadId, 
					(currentThread.IsThreadPoolThread ? " (Pool)" : ""),
					(string.IsNullOrEmpty(currentThread.Name)? "Unknown" : currentThread.Name));
				sb.AppendLine();
				haveInfoToAdd = true;
			}
			catch	{}
			try
			{
				long lPrivate = SystemUtils.GetPrivateBytes();	// private bytes
				long lVirtual = SystemUtils.GetVirtualBytes();	// virtual bytes
				if (lPrivate > 0 || lVirtual > 0)
				{
					if (lPrivate > 0)
					{
						sb.Append("Private Bytes: ");
						// The group format inserts thousands separators, e.g. 1234567 prints as
						// "1,234,567". Only positive values are printed.
						sb.AppendLine(lPrivate.ToString("#,###,###,###"));
						haveInfoToAdd = true;
					}
					if (lVirtual > 0)
					{
						sb.Append("Virtual Bytes: ");
						sb.AppendLine(lVirtual.ToString("#,###,###,###"));
						haveInfoToAdd = true;
					}
				}
			}
			catch	{}
			// Returns empty rather than the bare newlines, so the caller's IsNullOrWhiteSpace
			// check sees that no section was added.
			if (haveInfoToAdd)
				return sb.ToString();
			return string.Empty;
		}

		private string GetActiveAppMeas(bool includeInitialNewLine)
		{
			try
			{
				IApplicationContainer isa = Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<IApplicationContainer>();
				if (isa == null)
					return string.Empty;
				IHostedApplication activeApp = isa.CurrentApplication as IHostedApplication;
				if (activeApp == null)
					return string.Empty;
				StringBuilder sb = new StringBuilder();
				if (includeInitialNewLine)
					sb.AppendLine();		// Add another new line to granulate the Event Log message with an extra blank line.
				sb.AppendLine();
				sb.AppendLine("[Application Information]");
				sb.Append("Active Application:").AppendLine(activeApp.ToString());
				return sb.ToString();
			}
			catch { }
			return string.Empty;
		}

		private string GetRecentDiagActivity(bool includeInitialNewLine)
		{
			string resultString = string.Empty;
			try
			{
				IDiagRuntimeData isa = Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<IDiagRuntimeData>();
				if (isa != null)
				{
					string events = isa.GetRecentEntriesForEventLog();
					if (!string.IsNullOrEmpty(events))
					{
						StringBuilder sb = new StringBuilder();
						if (includeInitialNewLine)
							sb.AppendLine();		// Add another new line to granulate the Event Log message with an extra blank line.
						sb.AppendLine();
						sb.AppendLine("[Recent Activity]");
						sb.Append(events);
						resultString = sb.ToString();
					}
				}
			}
			catch	{}
			return resultString;
		}


		private static string GetPlatformInformation()
		{
			string results = string.Empty;
			try
			{
				StringWriter sw = new StringWriter();
				sw.WriteLine();
				sw.WriteLine("[Operating System Information]");
				sw.WriteLine(Environment.OSVersion.ToString());
				results = sw.ToString();
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
			return results;
		}



		private static string GetProcessModuleInformation()
		{
			string results = string.Empty;
			try
			{
				StringWriter swMods = new StringWriter();
				swMods.WriteLine();
				swMods.WriteLine("[Loaded Modules]");

				// The module count is only a capacity hint; the table holds assembly module paths.
				Hashtable versions = new Hashtable(Process.GetCurrentProcess().Modules.Count);
				
				AppDomain current = AppDomain.CurrentDomain;
				Assembly[] assemblies = current.GetAssemblies();
				foreach (Assembly assembly in assemblies)
				{
					foreach (Module mod in assembly.GetModules(true))
					{
						if (mod.Name == "<In Memory Module>")
							continue; // cannot get information about this one
						// Keyed by full path, and the Contains check avoids Hashtable.Add throwing
						// on a repeated path. The lookup below uses ProcessModule.FileName, so
						// only modules whose path matches a loaded assembly module show an
						// assembly version.
						if (!versions.Contains(mod.FullyQualifiedName))
						{
							versions.Add(mod.FullyQualifiedName, assembly.GetName().Version.ToString());
						}
					}
				}

				int count = 1;
				foreach (ProcessModule mod in Process.GetCurrentProcess().Modules)
				{
					swMods.WriteLine("Module {0}: {1}", count++, mod.ModuleName);
					FileVersionInfo fvi = mod.FileVersionInfo;
					swMods.WriteLine("  File version: {0}.{1}.{2}.{3}", 
						fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
					string assyVersion = string.Empty;
					if (versions.Contains(mod.FileName))
					{
						assyVersion = (string)versions[mod.FileName];
						swMods.WriteLine("  Assembly version: {0}", assyVersion);
					}
					DateTime fileDate = File.GetLastWriteTime(mod.FileName);
					swMods.WriteLine("  File date: {0:yyyy-MM-dd HH:mm:ss tt}", fileDate);
					// A pointer is printed with 16 hex digits in a 64-bit process and 8 in a
					// 32-bit one.
					string format = (IntPtr.Size == 8 ? "16" : "8");
					swMods.WriteLine("  Base address: 0x{0}", mod.BaseAddress.ToString("X" + format));	
					swMods.WriteLine("  Module memory size: {0} bytes", mod.ModuleMemorySize);
					swMods.WriteLine();
				}
				swMods.WriteLine();

				results = swMods.ToString();;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
			return results;
		}


		private static string GetProcessThreadInformation()
		{
			string results = string.Empty;
			StringWriter swThreads = new StringWriter();
			swThreads.WriteLine();
			swThreads.WriteLine("[Threads]");
			Process proc = Process.GetCurrentProcess();
			// The thread count is read once. The per-thread try/catch means a thread that exits or
			// cannot be read loses only its own entry, and the numbering then skips no value.
			int threadCount = proc.Threads.Count;
			int count = 1;			// Number of the thread, not index
			for (int i = 0; i < threadCount; i++)
			{
				try
				{
					ProcessThread thread = proc.Threads[i];
					swThreads.WriteLine("Thread {0}: Id: {1}",
						count++,										// show number, not index
						thread.Id);										// Operating System ID of the thread (unique on the system)
					swThreads.Write("  Thread state:{0}",
						thread.ThreadState);							// The current execution state of the thread - possible states are in enum ThreadState
					// WaitReason is only valid while the thread is in the Wait state; reading it
					// otherwise throws.
					if (thread.ThreadState == ThreadState.Wait)
					{
						swThreads.Write(", Wait reason: {0}",
							thread.WaitReason);							// The reason that this thread is waiting – possible reasons are in enum ThreadWaitReason
					}
					swThreads.WriteLine();
					swThreads.WriteLine("  Base priority: {0}, Current Priority: {1}, Priority boost enabled: {2}",
						thread.BasePriority,							// The base priority computed from the process base priority and the priority level of this thread
						thread.CurrentPriority,							// The current priority level of the thread (may be boosted by Operating System or modified by external program)
						thread.PriorityBoostEnabled);					// Flag - can priority be temporarily boosted by operating system when the associated destkop process becomes active?
					swThreads.WriteLine("  Total processor time: {0}, User processor time: {1}, Priviledged processor time: {2}",
						thread.TotalProcessorTime,						//	TimeSpan, CPU time that was accounted for (for this thread)
						thread.UserProcessorTime,						//	TimeSpan, CPU time that the thread has spent running user code
						thread.PrivilegedProcessorTime);				//	TimeSpan, CPU time that the thread has spent running function code in privileged mode
					swThreads.WriteLine("  Start address: 0x{0}",
						thread.StartAddress.ToString("X8"));							// Pointer to the thread function within that process that has been called by the operating system, thread.
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.ToString());
				}
			}
			swThreads.WriteLine();
			swThreads.Flush();
			results = swThreads.ToString();
			return results;
		}

		private string ResourceName
		{
			get
			{
				string[] manifestResourceNames = m_Assembly.GetManifestResourceNames();
				string resName = "";
				for (int i = 0; i < manifestResourceNames.Length; i++)
				{
					// Uses the first manifest resource containing "StringResources" and cuts off
					// the last dotted part. Example: "X.StringResources.resources" gives
					// "X.StringResources". When none matches, an empty name makes Publish use the
					// key as the text.
					if (manifestResourceNames[i].IndexOf("StringResources") != -1)
					{
						resName = manifestResourceNames[i].Substring
							(0, manifestResourceNames[i].LastIndexOf('.'));
						break;
					}
				}
				return resName;
			}
		}
		#endregion

		// class statics
		private static bool _messageBox = false;								// use to test pop up message boxes when an error occurs
		private static string _source = "SA";
		private static PhysicsErrorFilter _physicsErrFilter = null;

		/// <summary>
		/// When set, PublishData also collects platform, system, license, thread and module details
		/// and caches the full text for CreateReport.
		/// </summary>
		public static bool _errGenReport = false;            // Determines if a error report should be generated
		private static string _errReportCrash = string.Empty;      // Caches a version of the crash log.
		#region PhysicsErrorFilter
		public static void AddNoReportPhysicsError(int physicsErrorNumber)
		{
			if (_physicsErrFilter == null)
				_physicsErrFilter = new PhysicsErrorFilter();
			_physicsErrFilter.AddNoReportPhysicsError(physicsErrorNumber);
		}

		public static void AddTotallyIgnorePhysicsError(int physicsErrorNumber)
		{
			if (_physicsErrFilter == null)
				_physicsErrFilter = new PhysicsErrorFilter();
			_physicsErrFilter.AddTotallyIgnorePhysicsError(physicsErrorNumber);
		}

		public static string PhysicsInformationToFormattedString(PhysicsInformation pi)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(pi.Text);
			sb.Append("  Number:   ");
			sb.AppendLine(pi.Number.ToString());
			sb.Append("  Severity: ");
			sb.AppendLine(pi.Severity.ToString());
			sb.Append("  Type:     ");
			sb.AppendLine(pi.Type);
			sb.Append("  Optional: ");
			sb.AppendLine(pi.OptionalText);
			return sb.ToString();
		}

		// helper function to build physics error info for reporting
		private static InformationType BuildPhysicsErrorInfo(StringBuilder errStr, InformationType errSeverity, PhysicsInformation curPI)
		{
			// the error to string method adds an enter return already do not add it again
			errStr.Append(PhysicsInformationToFormattedString(curPI));
			errStr.Append(Environment.NewLine);
			switch (curPI.Severity)
			{
				case InformationType.Error:
					// Error is sticky and a Warning only raises Information. Example: severities
					// Warning, Error, Warning give Error.
					errSeverity = InformationType.Error;	// error is highest level of emphasis currently
				break;
				case InformationType.Warning:
					if (errSeverity == InformationType.Information)
						// warnings are second highest level of info
						errSeverity = InformationType.Warning;	
				break;
			}
			return errSeverity;
		}

		public static string ReportPhysicsErrorInfo(PhysicsInformation[] resultInformation, string context)
		{
			return ReportPhysicsErrorInfo(resultInformation, context, null, 0,
				Agilent.SA.InstInterfaces.DiagRuntimeCategory.PhysicsInterop, 1);
		}

		public static string ReportPhysicsErrorInfo(PhysicsInformation[] resultInformation, string context, int skipFrames)
		{
			return ReportPhysicsErrorInfo(resultInformation, context, null, 0,
				Agilent.SA.InstInterfaces.DiagRuntimeCategory.PhysicsInterop, 1 + skipFrames);
		}

		public static string ReportPhysicsErrorInfo(PhysicsInformation[] resultInformation, string context, Agilent.SA.InstInterfaces.DiagRuntimeCategory diagCategory)
		{
			return ReportPhysicsErrorInfo(resultInformation, context, null, 0,
				diagCategory, 1);
		}

		public static string ReportPhysicsErrorInfo(PhysicsInformation[] resultInformation, string context, Agilent.SA.InstInterfaces.DiagRuntimeCategory diagCategory, int skipFrames)
		{
			return ReportPhysicsErrorInfo(resultInformation, context, null, 0,
				diagCategory, 1 + skipFrames);
		}

		public static string ReportPhysicsErrorInfo(PhysicsInformation[] resultInformation, string context, Hashtable errorsAndWarnings, int errTableRangeOffset, Agilent.SA.InstInterfaces.DiagRuntimeCategory diagCategory, int skipFrames)
		{
			if (resultInformation == null)
				return string.Empty;

			if (context == null)
				context = string.Empty;

			if (_physicsErrFilter == null)
				_physicsErrFilter = new PhysicsErrorFilter();

			StringBuilder errors = new StringBuilder();
			InformationType errSeverity = InformationType.Information;
			string diagTitle = "Physics Error; " + context;
			int errorsReported = 0;
			bool reportAsDebugAssert = false;
			string message;
			try
			{
				foreach (PhysicsInformation curPI in resultInformation)
				{
					// Checked before either filter, so number 8 still arms the debug assert when
					// that number is filtered out. The assert fires only if the combined severity
					// ends up as Error.
					if (curPI.Number == 8)		// User Configuration Internal Error
					{
						reportAsDebugAssert = true;
					}
					// Bypass any messages that are filtered out.
					if (_physicsErrFilter.IsErrorToTotallyIgnore(curPI.Number))
						continue;

					// Errors hidden by the no-report filter are still recorded here; totally
					// ignored ones are not. Keys are shifted by errTableRangeOffset, and the
					// Contains check stops Hashtable.Add from throwing on a number already in the
					// table.
					if (errorsAndWarnings != null && 
						(!errorsAndWarnings.Contains(curPI.Number + errTableRangeOffset)))
					{
						errorsAndWarnings.Add(curPI.Number + errTableRangeOffset, curPI.ToString());
					}

					// Bypass any messages that are filtered out.
					if (_physicsErrFilter.IsErrorNotToReport(curPI.Number))
						continue;

					errSeverity = BuildPhysicsErrorInfo(errors, errSeverity, curPI);
					++errorsReported;

				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ExceptionToFormattedString(ex));
			}

			//-----------------------------------------------------------------
			// Compose message if required;
			// but only send it out to anything if the severity requires it.
			//-----------------------------------------------------------------
			message = string.Empty;
			if ((errorsReported > 0) && (errors.Length > 0))
			{
				// A single entry is returned bare. Two or more get a count header, e.g. "Physics
				// request returned 3 errors/warnings:".
				if (errorsReported == 1)
				{
					message = errors.ToString();
				}
				else
				{
					message = string.Format("Physics request returned {0} errors/warnings:", errorsReported) + 
						Environment.NewLine + Environment.NewLine + errors.ToString();
				}

				if (!string.IsNullOrEmpty(message))
				{
					IDiagRuntimeData runtimeData =
						 Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<IDiagRuntimeData>();

					if (runtimeData != null)
					{
						// Errors always get a code marker. Warnings get one only when TraceWarning
						// is on, and anything gets one when TraceInfo is on.
						if (errSeverity == InformationType.Error ||
							(errSeverity == InformationType.Warning && runtimeData.DebugSwitch.TraceWarning) ||
							runtimeData.DebugSwitch.TraceInfo)
						{
							runtimeData.AddCodeMarker(diagCategory, diagTitle, message);
						}
					}

					EventLogEntryType logType = EventLogEntryType.Information;
					switch (errSeverity)
					{
						case InformationType.Error:
							logType = EventLogEntryType.Error;
							if (reportAsDebugAssert)
								AssertUtil.DebugAssert(@"Critical error reported by Physics", false, diagTitle, message, null);
							break;
						case InformationType.Warning:
							logType = EventLogEntryType.Warning;
							break;
						case InformationType.Information:
							logType = EventLogEntryType.Information;
							break;
					}
					// Information-only results never reach the event log, but the composed message
					// is still returned to the caller.
					if (errSeverity != InformationType.Information)
					{
						MessageLogger.Instance.PublishData((diagTitle + Environment.NewLine + Environment.NewLine + message), logType);
					}
				}
			}
			return message;
		}
		#endregion

		#region Singleton
		public static MessageLogger Instance 
		{
			get 
			{
				if (m_Instance == null)
					m_Instance = new MessageLogger();

				// Runs on every access, not just the first, so the assembly whose string resources
				// Publish looks up, and whose name it uses, is always the caller of the most
				// recent Instance access. Because it is static, an access from another assembly
				// between getting the instance and publishing changes which resources are used.
				m_Assembly = Assembly.GetCallingAssembly();

				return m_Instance;
			}
		}

		/// <summary>
		/// Gets or sets the source property on the log.
		/// This is used when logging entries in to the event log.
		/// </summary>
		public static string LogEntrySource
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value;
			}
		}
		#endregion Singleton

		#region Static instance of MessageLogger
		private static MessageLogger  m_Instance = null;
		#endregion Static instance of MessageLogger

		#region instance vars
		private static Assembly m_Assembly = null;

		private static string m_DiagnosticsName = null;

		public static bool DiagnosticsOutputOn
		{
			get { return m_DiagnosticsName != null; }
			// The flag is stored as the presence of a name. Turning it on makes Publish use
			// "DiagnosticsOutput" as its prefix instead of the assembly name.
			set { m_DiagnosticsName = value ? "DiagnosticsOutput" : null; }
		}
		#endregion instance vars

		public static string IDictionaryToString(IDictionary idic)
		{
			StringBuilder sb = new StringBuilder();
			bool isFirst = true;
			foreach (object key in idic.Keys)
			{
				// Output looks like "[a]=1,[b]=2"; only the first pair has no leading comma.
				sb.Append(string.Format("{0}[{1}]={2}", isFirst ? string.Empty : ",", key.ToString(), idic[key].ToString()));
				if (isFirst) 
					isFirst = false;
			}

			return sb.ToString();
		}
		#region CrashReporting (like functions)

		/// <summary>
		/// Create a log with diagnostic info in a EventLog style string format
		/// </summary>
		/// <returns>Diagnostic log</returns>
		public static string CreateReport()
		{
			// This returns a log with all events that have occurred that are not information only type event logs.
			StringBuilder report = new StringBuilder(string.Copy(_errReportCrash));

			report.AppendLine("SA Log Content");
			// SA EventLog Portion
			AddLogContent("SA", report, new List<string> { "SA" });

			// Normal Event Log portion
			report.AppendLine("Application Log Content");
			AddLogContent("Application", report, new List<string> { "AgilentLicenseService", ".NET Runtime", "Application Error", "KeysightLxiService" });

			return report.ToString();
		}

		/// <summary>
		/// Helper method for CreateReport. Will gather events for a particular log.
		/// </summary>
		/// <param name="logName">LogName</param>
		/// <param name="sb">the string builder that the results will be passed</param>
		/// <param name="sources">List of sources to include</param>
		private static void AddLogContent(string logName, StringBuilder sb, List<string> sources)
		{
			EventLog log = GetLog(logName);
			if (log == null)
			{
				return;
			}

			int count = 1;
			foreach (EventLogEntry entry in log.Entries)
			{
				// Only non-Information entries from the listed sources are copied. The entry
				// number counts only copied entries.
				if (entry.EntryType != EventLogEntryType.Information && sources.Contains(entry.Source))
				{
					sb.AppendLine("Event Entry Begin");
					sb.AppendLine("Event Logged #" + count++);
					sb.AppendLine(entry.TimeWritten.ToString());
					sb.AppendLine(entry.Message);
					sb.AppendLine("Event Entry End");
				}
			}
			log.Dispose();
		}
		/// <summary>
		/// Helper method that will get a log by it's log display name. Notice, this is not the file name of the log.
		/// </summary>
		/// <param name="logName">The requested log</param>
		/// <returns>EventLog with log display display name matching logName. Will return null if the log is not found.</returns>
		private static EventLog GetLog(string logName)
		{
			// Gets a list of all available logs
			EventLog[] logs = EventLog.GetEventLogs();
			foreach (EventLog log in logs)
			{
				try
				{
					// Checks if log Display Name is the requested log by logName
					if (log.LogDisplayName == logName)
					{
						// Every log except the returned one is disposed here, so the caller owns
						// the returned EventLog and must dispose it. AddLogContent does this after
						// reading.
						foreach (EventLog other in logs)
							if (other != log) other.Dispose();
						return log;
					}
				}
				catch (System.Security.SecurityException)
				{ }
			}
			foreach (EventLog log in logs)
				log.Dispose();
			return null;
		}


		private string GetSystemInfo()
		{
			StringBuilder sb = new StringBuilder();
			ISystemApplication isa = Agilent.SA.InstInterfaces.InstrumentServiceProvider.GetService<ISystemApplication>();
			if (isa != null)
			{
				string instSysInfo = "[Instrument System Information]";
				string time = "Time: " + DateTime.Now.ToString() + ", UTC: " + DateTime.UtcNow.ToString();
				string model = "Model: " + isa.ModelName + " " + isa.ModelDescription;
				string productNumber = "Product Number: " + isa.Model;
				// A serial number of "0" is shown as N/A, the same as a model that uses no serial
				// number.
				string serialNumber = "Serial Number: " + (isa.UsesSerialNumber && !isa.SerialNumber.Equals("0") ? isa.SerialNumber : "N/A");
				
				string options = GetSoftwareOptions(isa);//Assembly Options
				
				// Firmware
				string firmwareVerion = "Instrument S/W Revision: " + isa.FirmwareLevel;
				string revDate = "Revision Date: " + isa.RevisionDate;
				
				string computerName = "Computer Name: " + System.Net.Dns.GetHostName();
				string[] ip4, ip6, iplocal;
				string[] status;
				int count = SystemUtils.GetLanInfo(out ip4, out ip6, out iplocal, out status);
				StringBuilder lanConnections = new StringBuilder();
				lanConnections.AppendLine("LAN Connections:");
				for (int i = 0; i < count; i++)
				{
					lanConnections.AppendLine(string.Format("#{0}", i + 1));
					lanConnections.AppendLine(string.Format("  IPv4 Address: {0}", ip4[i]));
					lanConnections.AppendLine(string.Format("  IPv6 Address: {0}", ip6[i]));
					lanConnections.AppendLine(string.Format("  Link-Local IPv6 Address: {0}", iplocal[i]));
					lanConnections.AppendLine(string.Format("  Operation Status: {0}", status[i]));
				}

				// System Options
				string systemOptions = GetSystemOptions();

				// The versions of physics/hw/fpga come from a request, which could hang and it bad for
				// crash reports or error reports.
				string fpgaInfo = "";
				string hardwareInfo = "";
				// The FPGA query is skipped on platforms without FPGA support, leaving an empty
				// line. The hardware query always runs.
				if (!IoUtils.IsPlatformNoHwFpgaSupport)
				{
					fpgaInfo = "FPGA version:" + GetFirmwareInfo();
				}

				hardwareInfo = "Hardware:" + GetHardwareInfo();


				sb.AppendLine();
				sb.AppendLine(instSysInfo);
				sb.AppendLine(time);
				sb.AppendLine(model);
				sb.AppendLine(productNumber);
				sb.AppendLine(serialNumber);
				sb.AppendLine(firmwareVerion);
				sb.AppendLine(revDate);
				sb.AppendLine(computerName);

				sb.Append(lanConnections.ToString());
				sb.AppendLine(systemOptions);
				sb.AppendLine(fpgaInfo);
				sb.AppendLine(hardwareInfo);
				sb.AppendLine(options);

				string config = isa.ProcessConfigDisplayName;
				if (!string.IsNullOrEmpty(config))
				{
					config = "Process Configuration: " + config;
					sb.AppendLine(config);
				}
			}
			return sb.ToString();
		}

		private string GetHardwareInfo()
		{
			StringBuilder hwInfo = HardwareVersionInfoUtil.GetHardwareInformationString();
			if (hwInfo == null)
			{
				if (HardwareVersionInfoUtil.HwRequestTimeout)
					return @"N/A (Physics Timed Out)";
				else
					return @"N/A Physics Error";
			}
			else
			{
				string hwInfoStr = hwInfo.ToString();
				// Only lines after the first are indented by two spaces.
				hwInfoStr = hwInfoStr.Replace("\n", "\n  ");
				return hwInfoStr;
			}
		}

		private string GetFirmwareInfo()
		{
			StringBuilder fpgaInfo = HardwareVersionInfoUtil.GetHardwareFPGAInformationString();
			if (fpgaInfo == null)
			{
				if (HardwareVersionInfoUtil.FPGARequestTimeout)
					return @"N/A (Physics Timed Out)";
				else
					return @"N/A Physics Error";
			}
			else
			{
				// The leading newline makes the first FPGA line indented as well. Example: "a\nb"
				// becomes "\n  a\n  b" after "FPGA version:".
				string fpgaInfoStr = "\n" + fpgaInfo.ToString();
				fpgaInfoStr = fpgaInfoStr.Replace("\n", "\n  ");
				return fpgaInfoStr;
			}
		}

		private string GetSystemOptions()
		{
			ILicenseHandler licenseHandler = LicenseHandlerHelper.GetLicenseHandler();
			string options = licenseHandler.GetHardwareOptionList(true);
			options = String.Format(@"System Options: {0}", options);
			return options;
		}

		private string GetSoftwareOptions(ISystemApplication isa)
		{
            SortedList associatedSoftware = isa.GetSoftware();
			string options = @"Associated Assemblies: ";
			// SortedList enumerates by key, so assemblies appear in key order.
			foreach (DictionaryEntry entry in associatedSoftware)
			{
				options += String.Format("{0}  {1} ({2})", Environment.NewLine, entry.Key, entry.Value);
			}

			return options;
		}

		private string GetLicenseInfo()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine();
			sb.AppendLine("[License Information]");

			ILicenseHandler licenseHandler = InstrumentServiceProvider.GetService<ILicenseHandler>();
			if (licenseHandler != null)
			{
				ILicenseHandler hwLicensing = LicenseHandlerHelper.GetLicenseHandler();
				string[] installedHwPL = hwLicensing.GetInstalledPhysicalLicenseList(true);
				int loc = 0;
				string partNumber = string.Empty, description = string.Empty;
				foreach (string licInfo in installedHwPL)
				{
					// The description is looked up by the text before the first comma, but the
					// printed part number runs to the last comma. Example: "A,B,C" looks up "A"
					// and prints "A,B -- " followed by the description.
					loc = licInfo.IndexOf(',');
					partNumber = licInfo.Substring(0, loc);
					description = hwLicensing.GetDescription(partNumber);
					loc = licInfo.LastIndexOf(',');
					partNumber = licInfo.Substring(0, loc);
					sb.AppendLine(partNumber + " -- " + description);
				}
			}
			return sb.ToString();
		}

		#endregion
	}
}
