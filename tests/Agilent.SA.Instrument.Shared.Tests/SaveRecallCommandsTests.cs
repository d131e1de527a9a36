/*
 * Runs the built application as a separate process with state save and recall commands on its
 * standard input, then checks the files it writes and the replies its error queue gives. Each test
 * gets a fresh copy of the program files in its own temporary working folder, where numbered
 * registers land. It also gets a unique name for state files in the default state folder, and
 * Dispose deletes both.
 */
using System;
using System.Diagnostics;
using System.IO;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // *SAV/*RCL and :MMEMory state files typed at the application, which joins them to SerializeService
    public class SaveRecallCommandsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SaveRecallCommandsTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Unique per test, since xUnit makes a new instance for each; Dispose removes the files
        /// whose names start with it.
        /// </summary>
        private readonly string _name = "SaveRecallCommandsTests-" + Guid.NewGuid().ToString("N");

        public SaveRecallCommandsTests()
        {
            DirectoryInfo tests = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The program files are taken from a bin folder five levels up, in the subfolder named
            // after the parent of the test output folder.
            string programs = Path.GetFullPath(Path.Combine(tests.FullName, "../../../../../bin", tests.Parent.Name));
            Directory.CreateDirectory(_folder);
            foreach (string file in Directory.GetFiles(programs))
                File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            string states = SaveRecallHelper.GetStateDefaultDirectory("SA");
            if (Directory.Exists(states))
                foreach (string file in Directory.GetFiles(states, _name + ".*"))
                    File.Delete(file);
        }

        private string Run(string commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "Agilent.SA.xSA.exe /Process:SA");
            start.WorkingDirectory = _folder;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                // Standard error is read asynchronously and dropped, so a full error pipe cannot
                // stall the program while this side blocks on standard output.
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                process.StandardInput.Write(commands);
                // Closing input marks the end of the commands, so the program can finish and
                // ReadToEnd can return.
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                // A program still running after 60 seconds fails the test.
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void StatesSaveToRegistersAndFilesAndRecallFromThem()
        {
            string state = Path.Combine(SaveRecallHelper.GetStateDefaultDirectory("SA"), _name);
            string output = Run("*SAV 3\n*RCL 3\n:MMEM:STOR:STAT \"" + _name + ".state\"\n:MMEM:STOR:STAT \"" + _name + ".xml\"\n" +
                ":MMEM:LOAD:STAT \"" + _name + ".state\"\n:MMEM:LOAD:STAT \"" + _name + ".xml\"\n:SYST:ERR?\n");

            // *SAV writes its register, numbered with three digits, into the working folder.
            Assert.True(File.Exists(Path.Combine(_folder, "Register003.state")));
            Assert.Contains("<SOAP-ENV:Envelope", File.ReadAllText(state + ".xml"));
            Assert.True(File.Exists(state + ".state"));
            // Only :SYST:ERR? answers, so the output is that one reply: none of the commands
            // posted an error.
            Assert.Equal("0,\"No error\"", output.Trim());
        }

        [Fact]
        public void RecallOfAMissingRegisterOrFilePostsFileNotFound()
        {
            string output = Run("*RCL 4\n:MMEM:LOAD:STAT \"" + _name + ".state\"\n:SYST:ERR?\n:SYST:ERR?\n:SYST:ERR?\n");

            // There is one reply per query, in order. Each failed recall posts -256 with the path
            // it tried, and the register's path starts with the current folder ".". The third
            // query finds the queue empty.
            Assert.Equal(new[]
            {
                "-256,\"" + Path.Combine(".", "Register004.state") + "\"",
                "-256,\"" + Path.Combine(SaveRecallHelper.GetStateDefaultDirectory("SA"), _name + ".state") + "\"",
                "0,\"No error\"",
            }, output.Trim().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void AnEmptyStateFileNamePostsTheFileNameError()
        {
            string folder = SaveRecallHelper.GetStateDefaultDirectory("SA");
            string[] output = Run(":MMEM:STOR:STAT \"\"\n:MMEM:LOAD:STAT \"\"\n:SYST:ERR?\n:SYST:ERR?\n:SYST:ERR?\n").Trim().Split('\n');

            Assert.Equal(new[] { "-257,\"" + folder + "\"", "-257,\"" + folder + "\"", "0,\"No error\"" }, output);
            Assert.False(File.Exists(folder));     // no file stands where the state folder belongs
        }
    }
}
