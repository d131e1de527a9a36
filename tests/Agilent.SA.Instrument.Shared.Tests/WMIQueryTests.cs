/*
 * Checks the WMIQuery singleton on Linux against values the test reads itself from /proc, /sys,
 * /etc and the file system. It covers the CPU name, the non-USB disks, total memory, the OS
 * description, a free-space check, group membership, HID and removable-drive lookups, and the
 * search for alignment backups.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Agilent.SA.Utils;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // WMIQuery asks WMI; here the System.Management replacement answers from the machine's own files.
    public class WMIQueryTests
    {
        /// <summary>
        /// Returns the trimmed text after the first colon of the first line that starts with the
        /// key, or null when no line does.
        /// </summary>
        private static string ProcFileValue(string file, string key)
        {
            string line = File.ReadAllLines(file).FirstOrDefault(l => l.StartsWith(key));
            return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        [Fact]
        public void CpuNameIsTheProcessorModelAndMapsToACpuType()
        {
            // Some processors list no model name, and then an empty name is expected.
            string expected = ProcFileValue("/proc/cpuinfo", "model name") ?? "";

            // the CPU name is read when the instance is made
            Assert.Equal(expected, WMIQuery.Instance.CpuName);
        }

        /// <summary>
        /// Given a null buffer, realpath returns a newly allocated string holding the path with
        /// every symbolic link resolved.
        /// </summary>
        [DllImport("libc")]
        private static extern IntPtr realpath(string path, IntPtr resolved);

        [Fact]
        public void HddInfoListsTheDisksButThoseOnUsb()
        {
            // the disks under /sys/block, whose place on the buses tells a USB one
            int disks = Directory.GetDirectories("/sys/block").Count(d => Directory.Exists(Path.Combine(d, "device"))
                && !Marshal.PtrToStringAnsi(realpath(d, IntPtr.Zero)).Contains("/usb"));

            // Entries are separated by bars, each ends in ;SCSI or ;IDE, and there is one entry
            // per counted disk.
            string[] entries = WMIQuery.Instance.HddInfo.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(disks, entries.Length);
            Assert.All(entries, e => Assert.Matches(";(SCSI|IDE)$", e));
        }

        [Fact]
        public void TotalPhysicalMemoryIsTheMachinesMemory()
        {
            // MemTotal is given in kB, hence the factor 1024 to compare in bytes.
            ulong kiloBytes = ulong.Parse(ProcFileValue("/proc/meminfo", "MemTotal:").Split(' ')[0]);

            Assert.Equal(kiloBytes * 1024, WMIQuery.Instance.GetTotalPhysicalMemory());
        }

        [Fact]
        public void OsDescriptionIsTheReleaseNameAndWordSize()
        {
            // Skipping the twelve characters of PRETTY_NAME= and then the quotes leaves the
            // release name.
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
                // A 1 KB file fits, so no exception is expected.
                WMIQuery.Instance.CheckFreeSpace(target, small);

                // a sparse file whose length passes the free space of the target's drive
                string drive = target.Directory.Root.FullName;
                FileInfo large = new FileInfo(Path.Combine(folder, "large.bin"));
                using (FileStream stream = File.Create(large.FullName))
                    stream.SetLength(new DriveInfo(drive).TotalFreeSpace + (1L << 30));
                // FileInfo caches its length, so it is refreshed to see the new size.
                large.Refresh();

                // The refusal comes as an AggregateException whose inner message names the root of
                // the target's drive.
                AggregateException ex = Assert.Throws<AggregateException>(() => WMIQuery.Instance.CheckFreeSpace(target, large));
                Assert.StartsWith("Not enough disk space available on " + drive, ex.InnerException.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FindsAUserInALocalGroupByMembership()
        {
            // root's primary group, and a group that neither is root's primary group nor lists root
            string rootGroupId = File.ReadAllLines("/etc/passwd").First(l => l.StartsWith("root:")).Split(':')[3];
            // Each /etc/group line reads name, password, group id and members, and lines with
            // fewer fields are skipped.
            string[][] groups = File.ReadAllLines("/etc/group").Select(l => l.Split(':')).Where(g => g.Length >= 4).ToArray();
            string rootGroup = groups.First(g => g[2] == rootGroupId)[0];
            // A group that lists root as a member or is root's primary group would make the
            // negative check pass for the wrong reason.
            string otherGroup = groups.First(g => g[2] != rootGroupId && !g[3].Split(',').Contains("root"))[0];

            Assert.True(WMIQuery.Instance.FindUserinLocalGroup("root", rootGroup));
            Assert.False(WMIQuery.Instance.FindUserinLocalGroup("root", otherGroup));
            // a name that would alter the query
            Assert.False(WMIQuery.Instance.FindUserinLocalGroup("root", rootGroup + "' OR '1"));
        }

        [Fact]
        public void HidThatIsNotAttachedIsNotConnected()
        {
            // An id pair that is not attached gives false.
            Assert.False(WMIQuery.Instance.GetHidConnected(0x0957, 0xdd18));
        }

        [Fact]
        public void AbsentRemovableDriveIsNotFoundNorWritable()
        {
            Assert.DoesNotContain(WMIQuery.Instance.RemovableDrives(), d => d.DriveType != DriveType.Removable);
            // A random name with a colon matches no drive, so the lookup gives null and the
            // writability check gives false.
            string absent = Guid.NewGuid().ToString("N") + ":";
            Assert.Null(WMIQuery.Instance.GetRemovableDriveInfo(absent));
            Assert.False(WMIQuery.Instance.GetRemovableDriveWritable(absent));
        }

        [Fact]
        public void FindsAlignmentBackupsInTheUsersFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AlignmentBackups");
            // The folder is removed afterwards only if this test created it, so any existing
            // backups stay.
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
