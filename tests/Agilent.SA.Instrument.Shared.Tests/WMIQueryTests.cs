using System;
using System.IO;
using System.Linq;
using System.Threading;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // WMIQuery asks WMI; here the System.Management replacement answers from the machine's own files.
    public class WMIQueryTests
    {
        private static string ProcFileValue(string file, string key)
        {
            string line = File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key));
            return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        [Fact]
        public void CpuNameIsTheProcessorModelAndMapsToACpuType()
        {
            string expected = ProcFileValue("/proc/cpuinfo", "model name") ?? "";

            // the CPU name is read on a task of its own
            for (int i = 0; i < 100 && WMIQuery.Instance.CpuName != expected; i++)
                Thread.Sleep(50);

            Assert.Equal(expected, WMIQuery.Instance.CpuName);
            Assert.Equal(CpuType.Generic, WMIQuery.Instance.GetCpuType());
        }

        [Fact]
        public void HddInfoListsTheFixedDisksWithTheirInterface()
        {
            int disks = Directory.GetDirectories("/sys/block").Count(d => Directory.Exists(Path.Combine(d, "device")));

            string[] entries = WMIQuery.Instance.HddInfo.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(disks, entries.Length);
            Assert.All(entries, e => Assert.Matches(";(SCSI|IDE)$", e));
            Assert.Equal(entries.Any(e => new[] { "INTEL", "SAMSUNG", "SANDISK", "UNIGEN" }.Any(e.Contains)), WMIQuery.Instance.IsSSD);
        }

        [Fact]
        public void TotalPhysicalMemoryIsTheMachinesMemory()
        {
            ulong kiloBytes = ulong.Parse(ProcFileValue("/proc/meminfo", "MemTotal:").Split(' ')[0]);

            Assert.Equal(kiloBytes * 1024, WMIQuery.Instance.GetTotalPhysicalMemory());
        }

        [Fact]
        public void OsDescriptionIsTheReleaseNameAndWordSize()
        {
            string prettyName = File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');

            Assert.Equal(prettyName + (Environment.Is64BitOperatingSystem ? ", 64 bit OS" : ", 32 bit OS"),
                WMIQuery.Instance.GetOsDescription());
        }

        [Fact]
        public void FreeSpaceCheckPassesASmallFileAndRefusesOneLargerThanTheDrive()
        {
            string folder = Path.Combine(Path.GetTempPath(), "WMIQueryTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                FileInfo target = new FileInfo(Path.Combine(folder, "target.bin"));
                FileInfo small = new FileInfo(Path.Combine(folder, "small.bin"));
                File.WriteAllBytes(small.FullName, new byte[1024]);
                WMIQuery.Instance.CheckFreeSpace(target, small);

                // a sparse file whose length passes the drive's free space
                FileInfo large = new FileInfo(Path.Combine(folder, "large.bin"));
                using (FileStream stream = File.Create(large.FullName))
                    stream.SetLength(new DriveInfo("/").TotalFreeSpace + (1L << 30));
                large.Refresh();

                AggregateException ex = Assert.Throws<AggregateException>(() => WMIQuery.Instance.CheckFreeSpace(target, large));
                Assert.StartsWith("Not enough disk space available on /", ex.InnerException.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FindsAUserInALocalGroupByMembership()
        {
            // root's primary group is root
            Assert.True(WMIQuery.Instance.FindUserinLocalGroup("root", "root"));
        }

        [Theory]
        [InlineData("root", "nogroup")]        // a group without that user
        [InlineData("root", "manufacturing")]  // a group the machine does not have
        [InlineData("root", "root' OR '1")]    // a name that would alter the query
        public void UserNotInGroupIsNotFound(string user, string group)
        {
            Assert.False(WMIQuery.Instance.FindUserinLocalGroup(user, group));
        }

        [Fact]
        public void HidThatIsNotAttachedIsNotConnected()
        {
            Assert.False(WMIQuery.Instance.GetHidConnected(0x0957, 0xdd18));
        }

        [Fact]
        public void AbsentRemovableDriveIsNotFoundNorWritable()
        {
            Assert.DoesNotContain(WMIQuery.Instance.RemovableDrives(), d => d.DriveType != DriveType.Removable);
            Assert.Null(WMIQuery.Instance.GetRemovableDriveInfo("Q:"));
            Assert.False(WMIQuery.Instance.GetRemovableDriveWritable("Q:"));
        }

        [Fact]
        public void FindsAlignmentBackupsInTheUsersFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AlignmentBackups");
            bool created = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            string backup = Path.Combine(folder, "WMIQueryTests_" + Guid.NewGuid().ToString("N") + ".bak.xml");
            File.WriteAllText(backup, "<backup/>");
            try
            {
                Assert.Contains(backup, WMIQuery.Instance.FindAllAlignDataBackups());
            }
            finally
            {
                File.Delete(backup);
                if (created)
                    Directory.Delete(folder);
            }
        }
    }
}
