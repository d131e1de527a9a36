/*
 * Tests MessageLogger's writing to the event log, its exception and dictionary formatting, the
 * error report that AssertUtil.DebugAssert starts, and its handling of lists of Physics errors.
 * One test also starts the application as a separate process and reads that process's log.
 * LocalEventLog points the event log at a fresh temporary folder through MONO_EVENTLOG_TYPE and
 * creates the "SA" source. It clears MessageLogger._errGenReport both when created and when
 * disposed, so each test starts with no pending report and reads only its own entries. The
 * environment variable and the static flag belong to the whole process, so both test classes join
 * the "Event log" collection, whose definition turns off parallel runs.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Agilent.Physics;
using Agilent.SA.InstInterfaces;
using Agilent.SA.LicenseHandlerInterfaces;
using Agilent.SA.LicenseServer;
using Agilent.SA.SystemInternal;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    /// <summary>
    /// Keeps the event log in a folder of its own (Mono's local event log) for the tests that read it,
    /// with the "SA" log that the application writes to.
    /// </summary>
    public sealed class LocalEventLog : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name gives each instance its own folder, so entries written by
        /// earlier tests are never read.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sa-eventlog-" + Guid.NewGuid().ToString("N"));

        public LocalEventLog()
        {
            Directory.CreateDirectory(_folder);
            // From here on, every EventLog call in this process reads and writes under the new
            // folder until Dispose clears the variable.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + _folder);
            // as the instrument's installer does: the "SA" source writes to a log of its own
            EventLog.CreateEventSource("SA", "SA");
            // The flag is cleared so a report started by an earlier test cannot satisfy a later
            // assertion.
            MessageLogger._errGenReport = false;
        }

        public EventLogEntry[] Entries
        {
            get
            {
                // The log may not exist until something has been written to it, so an empty array
                // is returned instead of opening it.
                if (!EventLog.Exists("SA"))
                    return new EventLogEntry[0];
                using (var log = new EventLog("SA"))
                {
                    return log.Entries.Cast<EventLogEntry>().ToArray();
                }
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            MessageLogger._errGenReport = false;
            // Only an IOException from deleting the folder is ignored, so cleanup cannot fail a
            // test that already passed.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Event log", DisableParallelization = true)]
    public class EventLogCollection
    {
    }

    [Collection("Event log")]
    public class MessageLoggerTests
    {
        [Fact]
        public void PublishFillsTheKeyedMessageAndWritesItToTheEventLog()
        {
            using (var log = new LocalEventLog())
            {
                // %1 and %2 are replaced by the arguments in order. The entry also carries process
                // memory text after the message, so the test checks only the start of the message
                // and looks for Private Bytes.
                MessageLogger.Instance.Publish("Sweep %1 failed on %2", EventLogEntryType.Warning, "B", "RF input");

                EventLogEntry entry = log.Entries.Last();
                Assert.Equal("SA", entry.Source);
                Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
                Assert.StartsWith("Sweep B failed on RF input", entry.Message);
                Assert.Contains("Private Bytes: ", entry.Message);
            }
        }

        [Fact]
        public void PublishTakesTheMessageFromTheCallersStringResourcesOrElseTheKey()
        {
            using (var log = new LocalEventLog())
            {
                // SweepFailed is found as a key in the caller's string resources, and the text it
                // maps to takes B as its argument. Calibration due is not a key, so it is
                // published exactly as given.
                MessageLogger.Instance.Publish("SweepFailed", EventLogEntryType.Error, "B");
                Assert.StartsWith("Sweep B failed", log.Entries.Last().Message);

                MessageLogger.Instance.Publish("Calibration due", EventLogEntryType.Warning);
                Assert.StartsWith("Calibration due", log.Entries.Last().Message);
            }
        }

        [Fact]
        public void TheApplicationStartedAsItIsKeepsItsEntriesInTheUsersInstrumentFolder()
        {
            // A plain file named not-a-folder sits where a folder would be expected, so saving a
            // state file beneath it must fail.
            string home = Path.Combine(Path.GetTempPath(), "sa-home-" + Guid.NewGuid().ToString("N"));
            string notAFolder = Path.Combine(home, "not-a-folder");
            Directory.CreateDirectory(home);
            File.WriteAllText(notAFolder, "");
            string oldLog = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            try
            {
                DirectoryInfo tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // The executable is looked up in a bin folder five levels above the test output
                // folder, in a subfolder named like the test output folder's parent.
                string programs = Path.GetFullPath(Path.Combine(tests.FullName, "../../../../../bin", tests.Parent.Name));
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(programs, "Agilent.SA.xSA.exe") + "\" /Process:SA")
                {
                    WorkingDirectory = home, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                };
                // HOME points at the temporary folder and the event log variable is removed, so
                // the child process falls back to its default log location under that home folder.
                start.EnvironmentVariables["HOME"] = home;
                start.EnvironmentVariables.Remove("MONO_EVENTLOG_TYPE");
                using (Process app = Process.Start(start))
                {
                    // Standard error is drained in the background, so the child cannot block on a
                    // full error pipe while the test reads standard output.
                    app.ErrorDataReceived += (s, e) => { };
                    app.BeginErrorReadLine();
                    // a state file under a file: SerializeService posts the error and logs the exception
                    app.StandardInput.Write(":MMEM:STOR:STAT \"" + Path.Combine(notAFolder, "a.state") + "\"\n");
                    // Closing standard input ends the command stream. Reading standard output to
                    // the end waits until the child stops writing, and WaitForExit bounds the rest
                    // of the wait at 60 seconds.
                    app.StandardInput.Close();
                    app.StandardOutput.ReadToEnd();
                    Assert.True(app.WaitForExit(60000));
                }

                // This process is then pointed at the folder the child used,
                // Keysight/Instrument/EventLog under the temporary home. The test searches the
                // Application log there for the SA entry that carries the serialization exception.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(home, "Keysight", "Instrument", "EventLog"));
                using (var log = new EventLog("Application"))
                    Assert.Contains(log.Entries.Cast<EventLogEntry>(), e => e.Source == "SA" && e.Message.Contains("SerializeService.Save(): System.IO.IOException"));
            }
            finally
            {
                // The previous variable is restored and the home folder removed even when the
                // child or an assertion fails.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", oldLog);
                Directory.Delete(home, true);
            }
        }

        [Fact]
        public void ExceptionTextListsInnerAndEmbeddedExceptions()
        {
            Exception thrown;
            try
            {
                // The exception is actually thrown and caught so that it carries a stack trace,
                // and that trace names this test method.
                throw new InvalidOperationException("outer", new ArgumentException("inner"));
            }
            catch (Exception ex)
            {
                thrown = ex;
            }

            // The text numbers each exception and includes the inner exception's message and a
            // stack trace section.
            string text = MessageLogger.ExceptionToFormattedString(thrown);
            Assert.Contains("Exception 1: System.InvalidOperationException", text);
            Assert.Contains("Message:  inner", text);
            Assert.Contains("[StackTrace]", text);
            Assert.Contains(nameof(ExceptionTextListsInnerAndEmbeddedExceptions), text);

            // An AggregateException that was never thrown has no stack trace. Its text starts with
            // the count of embedded exceptions and gives each embedded exception its own numbered
            // section.
            string aggregate = MessageLogger.ExceptionToFormattedString(new AggregateException(new TimeoutException("t"), new IOException("i")));
            Assert.StartsWith("[AggregateException with 2 embedded exceptions]", aggregate);
            Assert.Contains("------ Embedded Exception #2 ------", aggregate);
            Assert.Contains("[No StackTrace]", aggregate);
        }

        [Fact]
        public void DictionaryTextListsEachKeyAndValue()
        {
            var dic = new OrderedDictionary { { "Span", 1e6 }, { "Mode", "SA" } };
            // OrderedDictionary keeps insertion order, so the [key]=value pairs are joined by
            // commas in the order they were added, and 1e6 prints as 1000000.
            Assert.Equal("[Span]=1000000,[Mode]=SA", MessageLogger.IDictionaryToString(dic));
        }

        [Fact]
        public void AssertStartsTheErrorReportWithLicenceThreadsAndLogContent()
        {
            using (var log = new LocalEventLog())
            {
                // A refusing handler is registered so the report's license section has a handler
                // to query. The finally block removes it so it cannot reach other tests.
                InstrumentServiceProvider.AddService<ILicenseHandler>(new RefusingLicenseHandler());
                try
                {
                    // The failing condition logs the title, the message and the detail, followed
                    // by the exception text, and it sets _errGenReport.
                    AssertUtil.DebugAssert("Trace math", false, "trace 1 is empty", "no data", new InvalidDataException("bad"));
                    Assert.True(MessageLogger._errGenReport);

                    string entry = log.Entries.Last().Message;
                    Assert.StartsWith("Trace math: trace 1 is empty. no data", entry);
                    Assert.Contains("System.IO.InvalidDataException", entry);

                    // The report is expected to hold operating system, license, thread and module
                    // sections, plus the contents of both the SA and Application logs.
                    string report = MessageLogger.CreateReport();
                    Assert.Contains("[Operating System Information]", report);
                    Assert.Contains("[License Information]", report);
                    Assert.Contains("[Threads]", report);
                    Assert.Contains("[Loaded Modules]", report);
                    Assert.Contains("SA Log Content" + Environment.NewLine + "Event Entry Begin", report);
                    Assert.Contains("Application Log Content", report);
                }
                finally
                {
                    InstrumentServiceProvider.AddService<ILicenseHandler>(null);
                }
            }
        }

        [Fact]
        public void AssertThatHoldsPublishesNothing()
        {
            using (var log = new LocalEventLog())
            {
                // A condition that holds writes no entry and leaves the report flag clear.
                AssertUtil.DebugAssert("Trace math", true, "never shown");
                Assert.Empty(log.Entries);
                Assert.False(MessageLogger._errGenReport);
            }
        }
    }
}

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("Event log")]
    public class MessageLoggerPhysicsErrorTests
    {
        /// <summary>
        /// The number appears in both the title and the detail, so each entry can be matched to its
        /// input.
        /// </summary>
        private static PhysicsInformation Info(int number, InformationType severity)
        {
            return new PhysicsInformation(number, severity, "Acquisition", "Error " + number, "detail " + number);
        }

        [Fact]
        public void PhysicsErrorsAreReportedToTheEventLogWithTheHighestSeverity()
        {
            using (var log = new LocalEventLog())
            {
                var table = new Hashtable();
                // The offset 1000 is added to each reported number to form the table key, so 40,
                // 41 and 6 give the keys 1040, 1041 and 1006. The returned message counts 2
                // errors/warnings and leaves out Error 6, although 6 is still recorded in the
                // table. The log entry takes Error, the highest severity among the three.
                string message = MessageLogger.ReportPhysicsErrorInfo(
                    new[] { Info(40, InformationType.Warning), Info(41, InformationType.Error), Info(6, InformationType.Error) },
                    "Sweep", table, 1000, DiagRuntimeCategory.PhysicsInterop, 0);

                Assert.StartsWith("Physics request returned 2 errors/warnings:", message);
                Assert.Contains("Error 40" + Environment.NewLine + "  Number:   40" + Environment.NewLine + "  Severity: Warning", message);
                Assert.DoesNotContain("Error 6", message);
                Assert.Equal(new[] { 1006, 1041, 1040 }.OrderBy(n => n), table.Keys.Cast<int>().OrderBy(n => n));

                EventLogEntry entry = log.Entries.Last();
                Assert.Equal(EventLogEntryType.Error, entry.EntryType);
                Assert.StartsWith("Physics Error; Sweep", entry.Message);
            }
        }

        [Fact]
        public void InformationAndFilteredErrorsAreNotLogged()
        {
            using (var log = new LocalEventLog())
            {
                // A lone Information item is returned as its own text, with no header, and writes
                // no log entry.
                string single = MessageLogger.ReportPhysicsErrorInfo(new[] { Info(50, InformationType.Information) }, "Align");
                Assert.StartsWith("Error 50", single);

                // Once 51 is on the no-report list, reporting it returns an empty string. A null
                // list also returns an empty string, and neither call writes a log entry.
                MessageLogger.AddNoReportPhysicsError(51);
                Assert.Equal(string.Empty, MessageLogger.ReportPhysicsErrorInfo(new[] { Info(51, InformationType.Error) }, null));
                Assert.Equal(string.Empty, MessageLogger.ReportPhysicsErrorInfo(null, "Align"));
                Assert.Empty(log.Entries);
            }
        }

        [Fact]
        public void UserConfigurationInternalErrorIsAlsoAnAssert()
        {
            using (var log = new LocalEventLog())
            {
                // Number 8 reported as an Error starts an error report and also logs a Critical
                // error entry ahead of the Physics error text.
                MessageLogger.ReportPhysicsErrorInfo(new[] { Info(8, InformationType.Error) }, "Config");

                Assert.True(MessageLogger._errGenReport);
                Assert.Contains(log.Entries, e => e.Message.StartsWith("Critical error reported by Physics: Physics Error; Config"));
            }
        }
    }
}
