using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Agilent.SA.InstInterfaces;

namespace Agilent.SA.Instrument.Shared.Logging
{
	/// <summary>
	/// This class handles launching Error Reporter with an auto-generated error report
	/// </summary>
	public class ErrorReporter
	{
		const int APP_ID = 137;

		/// <summary>
		/// This method launches the Error Reporter program, sending it a copy of our error logfile.
		/// </summary>
		public static void LaunchErrorReporter(string errorReport, Exception exception)
		{
			// Locking on the type serializes concurrent crash reports. The first caller's finally
			// kills the process, so a second caller waiting here never writes its report.
			lock (typeof(ErrorReporter))
			{
				try
				{
					IScpiServer scpi = InstrumentServiceProvider.GetService<IScpiServer>();
					// 'BlockSCPI' callback occurs to put the Ccl App into a safe state.
					// It is likely that Ccl framework has already been shut down,
					// and we are going to close this app anyways, so no need to reverse this in Exception log.
					scpi.BlockSCPI();

					ProcessModule module = Process.GetCurrentProcess().MainModule;

					string appName = module.ModuleName;

					// The name carries a UTC time to the second. A second report in the same
					// second overwrites the file, since StreamWriter replaces an existing file.
					string errorReportFileName = string.Format("{0}-{1}.txt", appName, DateTime.UtcNow.ToString("yyyyMMdd-HHmmss"));

					string errorReportAbsolutePath = Path.Combine(Path.GetTempPath(), errorReportFileName);

					using (StreamWriter sw = new StreamWriter(errorReportAbsolutePath))
					{
						sw.Write(errorReport);
					}

					//assure appimage path is set
					string executableFullPath = Assembly.GetEntryAssembly().Location;
					string directory = Path.GetDirectoryName(executableFullPath);
					executableFullPath = Path.Combine(directory, "ErrorReporter.exe");
					string appImagePath = Path.Combine(directory, "Keysight Gray.ico");

					//Setup the error reporter...
					string servername = "prod";
					string exceptionType = exception.GetType().FullName;

					string args = string.Format("-server {0} -appId {1} -appName \"{2}\" -pid {3} -summary \"{4}\" -report \"{5}\" -appImage \"{6}\""
									, servername, APP_ID, appName, Process.GetCurrentProcess().Id, exceptionType, errorReportAbsolutePath, appImagePath);

					// Waiting keeps this process, whose id goes out with -pid, alive until the
					// reporter exits.
					using (Process process = Process.Start(executableFullPath, args))
					{
						if (process != null)
						{
							process.WaitForExit();
						}
					}
				}
				catch (Exception ex)
				{
					// A failure while reporting still ends in the kill below. In that case the
					// report text goes to Trace instead.
					string reportingError = ex.Message + Environment.NewLine + errorReport;
					Trace.WriteLine(reportingError);
				}
				finally
				{
					// Then exit the sa-vision executable
					Process.GetCurrentProcess().Kill();
				}
			}
		}
	}
}
