/*
 * Runs the code timer against a configuration file written per test and named in the registry.
 * With text logging on, Start, Mark and Stop lines go to a single .txt file under the configured
 * folder. With no configuration, only the in-memory marker table is filled, and only after it is
 * enabled. With the database log requested, no text file appears.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // The timer's configuration is one registry value, so its tests run one at a time.
    [Collection("TimerConfiguration")]
    public class TimerTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh class instance, so every test works in its own temporary folder,
        /// which Dispose removes with its contents.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "TimerTests-" + Guid.NewGuid().ToString("N"));
        private readonly InstrumentRegistry m_registry = new InstrumentRegistry();

        public TimerTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            m_registry.Dispose();
            Directory.Delete(m_folder, true);
        }

        private string Configure(bool loggingEnabled, bool databaseEnabled)
        {
            string logFolder = Path.Combine(m_folder, "logs");
            string configFile = Path.Combine(m_folder, "TimerConfig.xml");
            // string.Format writes the flags as True or False, and the log folder is the element's
            // text.
            File.WriteAllText(configFile, string.Format(
                "<configuration><timerLogFolder loggingEnabled=\"{0}\" databaseEnabled=\"{1}\">{2}</timerLogFolder></configuration>",
                loggingEnabled, databaseEnabled, logFolder));
            m_registry.Set(InstrumentRegistry.Product + "AppCommon", "TimerConfigFile", configFile);
            return logFolder;
        }

        [Fact]
        public void TimesFromStartToStopAndWritesTheTextLog()
        {
            string logFolder = Configure(true, false);
            double seconds;
            using (CodeTimer.Timer timer = new CodeTimer.Timer())
            {
                timer.Start("sweep");
                Thread.Sleep(30);
                timer.Mark("sweep half done");
                seconds = timer.Stop("sweep done");
            }

            Assert.True(seconds >= 0.025);
            string[] logs = Directory.GetFiles(logFolder, "*.txt", SearchOption.AllDirectories);
            string log = File.ReadAllText(Assert.Single(logs));
            Assert.Contains("Count at sweep half done: ", log);
            Assert.Contains("Start at: sweep" + Environment.NewLine + "Stop at: sweep done" + Environment.NewLine + "Time spent: ", log);
        }

        [Fact]
        public void StopRestartsTheIntervalAndTheCallersStackNamesAnUnlabelledInterval()
        {
            string logFolder = Configure(true, false);
            using (CodeTimer.Timer timer = new CodeTimer.Timer())
            {
                timer.Start();
                Thread.Sleep(300);
                // Tick counts divided by Frequency give seconds. The tick taken before the first
                // Stop bounds the second interval from above.
                long beforeFirstStop = timer.TickCount;
                Assert.True(timer.Stop() >= 0.29);
                // the second interval starts at the first stop, not at the start
                Assert.InRange(timer.Stop("again"), 0.0, (timer.TickCount - beforeFirstStop) / (double)timer.Frequency);
            }

            // An unlabelled Start is named in the log after the calling method, which here is this
            // test.
            string log = File.ReadAllText(Directory.GetFiles(logFolder, "*.txt", SearchOption.AllDirectories)[0]);
            Assert.Contains("Start at: ", log);
            Assert.Contains("StopRestartsTheIntervalAndTheCallersStackNamesAnUnlabelledInterval", log);
        }

        [Fact]
        public void WithoutAConfigurationItTimesAndMarksOnlyIntoItsTable()
        {
            m_registry.Set(InstrumentRegistry.Product + "AppCommon", "TimerConfigFile", "");
            using (CodeTimer.Timer timer = new CodeTimer.Timer())
            {
                timer.Mark("not kept");
                Assert.Empty(timer.SpeedMarkerTable);

                timer.SpeedMarkerEnable = true;
                timer.Mark("kept");
                // The table holds a tick count per label, and that count must lie between 1 and
                // the timer's current count.
                Assert.InRange((long)timer.SpeedMarkerTable["kept"], 1, timer.TickCount);

                timer.ClearMarkedValueTable();
                Assert.Empty(timer.SpeedMarkerTable);
            }
        }

        [Fact]
        public void TheDatabaseLogHasNoProviderHereSoLoggingTurnsOff()
        {
            string logFolder = Configure(true, true);
            using (CodeTimer.Timer timer = new CodeTimer.Timer())
            {
                timer.Start("sweep");
                timer.Stop("sweep done");
                timer.Mark("no log");
            }

            // Passes whether the folder was never created or stayed empty.
            Assert.False(Directory.Exists(logFolder) && Directory.GetFiles(logFolder, "*", SearchOption.AllDirectories).Length > 0);
        }
    }
}
