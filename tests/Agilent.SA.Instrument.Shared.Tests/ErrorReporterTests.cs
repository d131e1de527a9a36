/*
 * Runs the application under mono from a temporary copy of the build output with the settings file
 * left out, so it fails at start, and checks how the crash is reported. xUnit creates a new
 * instance for each test, so each test gets its own folder from the constructor, and Dispose
 * deletes it. One test expects the error reporter's printed summary. The other deletes the
 * reporter and expects only the report file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    public class ErrorReporterTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "ErrorReporterTests-" + Guid.NewGuid().ToString("N"));

        public ErrorReporterTests()
        {
            // The programs' output folder, without the settings file: the application crashes at start.
            DirectoryInfo tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The program folder is five levels above the test output, then "bin", then the name
            // of the test output folder's parent.
            string programs = Path.GetFullPath(Path.Combine(tests.FullName, "../../../../../bin", tests.Parent.Name));
            Directory.CreateDirectory(m_folder);
            foreach (string file in Directory.GetFiles(programs))
            {
                if (Path.GetFileName(file) != "xSA.settings")
                    File.Copy(file, Path.Combine(m_folder, Path.GetFileName(file)));
            }
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private int RunApplication(out string output)
        {
            // TMPDIR also points at the test folder, so temp-path output stays inside it and is
            // deleted with it.
            ProcessStartInfo start = new ProcessStartInfo("mono", "Agilent.SA.xSA.exe /Process:SA");
            start.WorkingDirectory = m_folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["TMPDIR"] = m_folder;
            using (Process process = Process.Start(start))
            {
                string error = null;
                // Standard error is read asynchronously while standard output is read to its end.
                // This keeps a full error pipe from blocking the child process.
                process.ErrorDataReceived += (s, e) => error += e.Data;
                process.BeginErrorReadLine();
                output = process.StandardOutput.ReadToEnd();
                // The bounded wait fails the test if the application hangs instead of ending.
                Assert.True(process.WaitForExit(60000));
                process.WaitForExit(); // and for the standard error lines still being read
                output += error;
                return process.ExitCode;
            }
        }

        [Fact]
        public void ACrashOfTheApplicationIsReportedThroughErrorReporterAndEndsIt()
        {
            string output;
            int exitCode = RunApplication(out output);

            Assert.NotEqual(0, exitCode);
            Assert.Contains("Error report of Agilent.SA.xSA.exe (process ", output);
            Assert.Contains("application id 137, server prod)", output);
            Assert.Contains("Summary: System.IO.FileNotFoundException", output);
            Assert.Contains("SCPI blocked", output);
            // Exactly one report file matching the pattern must exist, and it names the missing
            // settings file.
            string report = File.ReadAllText(Assert.Single(Directory.GetFiles(m_folder, "Agilent.SA.xSA.exe-*.txt")));
            Assert.Contains("xSA.settings", report);
        }

        [Fact]
        public void WithoutErrorReporterTheReportIsStillWrittenAndTheApplicationEnds()
        {
            // With the reporter removed, the application must still write its report and exit with
            // a nonzero code.
            File.Delete(Path.Combine(m_folder, "ErrorReporter.exe"));

            string output;
            int exitCode = RunApplication(out output);

            Assert.NotEqual(0, exitCode);
            Assert.DoesNotContain("Error report of", output);
            Assert.Single(Directory.GetFiles(m_folder, "Agilent.SA.xSA.exe-*.txt"));
        }
    }
}
