/*
 * Runs the built application as a child process, sends it SCPI commands on standard input, and
 * checks both the files it writes to the SA data directory and the error queue it prints. The
 * constructor copies the built binaries into a new temp folder, which becomes the working
 * directory. Dispose deletes that folder and every data file that starts with this instance's
 * unique name.
 */
using System;
using System.Diagnostics;
using System.IO;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // the data serializers typed at the application, which joins each to one :MMEMory command
    public class DataExportCommandsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataExportCommandsTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _name = "DataExportCommandsTests-" + Guid.NewGuid().ToString("N");

        public DataExportCommandsTests()
        {
            DirectoryInfo tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs five levels from the test output folder, then picks the bin subfolder named
            // like the output folder's parent.
            string programs = Path.GetFullPath(Path.Combine(tests.FullName, "../../../../../bin", tests.Parent.Name));
            Directory.CreateDirectory(_folder);
            foreach (string file in Directory.GetFiles(programs))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            foreach (string file in Directory.GetFiles(Data, _name + "*"))
                File.Delete(file);
        }

        private static string Data
        {
            get { return SaveRecallHelper.GetDataDefaultDirectory("SA"); }
        }

        private string[] Run(string commands)
        {
            // Starts the application in SA process mode with all three standard streams
            // redirected.
            ProcessStartInfo start = new ProcessStartInfo("mono", "Agilent.SA.xSA.exe /Process:SA");
            start.WorkingDirectory = _folder;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                // Standard error is drained asynchronously, so a full error pipe cannot stall the
                // process while standard output is read to the end.
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                process.StandardInput.Write(commands);
                // Closing standard input ends the command stream, which lets the application
                // finish and exit within the 60 s wait.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                // Each output line is one answer, here to the :SYST:ERR? queries.
                return output.Trim().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void ResultsStoreAsCsvWithTheHeaderAndNumberOnFromTheLastFile()
        {
            // An empty name reuses the last file name with a four-digit counter, so two stores
            // give _0000 and _0001. The .txt name is refused with -257, which the first query
            // reads; the second query finds the queue empty.
            string[] output = Run(":MMEM:STOR:RES \"" + _name + ".csv\"\n:MMEM:STOR:RES \"\"\n:MMEM:STOR:RES \"\"\n:MMEM:STOR:RES \"" + _name + ".txt\"\n:SYST:ERR?\n:SYST:ERR?\n");

            string[] lines = File.ReadAllLines(Path.Combine(Data, _name + ".csv"));
            Assert.Equal(new[] { "Meas Result", "Signal Analyzer", "" }, new[] { lines[0], lines[1], lines[2] });
            Assert.EndsWith(",01", lines[4]);
            Assert.Equal(lines, File.ReadAllLines(Path.Combine(Data, _name + "_0000.csv")));
            Assert.True(File.Exists(Path.Combine(Data, _name + "_0001.csv")));
            Assert.Equal(new[] { "-257,\"Unexpected file extension; expected .csv\"", "0,\"No error\"" }, output);
        }

        [Fact]
        public void ResultsStoreAsSoapXml()
        {
            string[] output = Run(":MMEM:STOR:RES:XML \"" + _name + ".xml\"\n:SYST:ERR?\n");

            Assert.Contains("<SOAP-ENV:Envelope", File.ReadAllText(Path.Combine(Data, _name + ".xml")));
            Assert.Equal(new[] { "0,\"No error\"" }, output);
        }

        [Fact]
        public void TraceStoresAndLoadsAsDeviceDataAndAMissingFilePostsFileNotFound()
        {
            // The stored file loads back without an error, while the missing file posts -256 with
            // its full path.
            string[] output = Run(":MMEM:STOR:TRAC \"" + _name + ".trace\"\n:MMEM:LOAD:TRAC \"" + _name + ".trace\"\n" +
                ":MMEM:LOAD:TRAC \"" + _name + "-missing.trace\"\n:SYST:ERR?\n:SYST:ERR?\n");

            Assert.True(File.Exists(Path.Combine(Data, _name + ".trace")));
            Assert.Equal(new[] { "-256,\"" + Path.Combine(Data, _name + "-missing.trace") + "\"", "0,\"No error\"" }, output);
        }
    }
}
