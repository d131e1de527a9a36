// Replaces WMI (System.Management): the root\CIMV2 classes the library asks about, each instance read from this
// machine's own files (/proc, /sys, /etc, the mounted file systems). What the machine does not have comes back
// empty or null, as WMI returns it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
	internal static class MachineClasses
	{
		private static readonly Regex ObjectPath = new Regex(
			@"^(\\\\[^\\]+\\[^:]+:)?(?<class>\w+)\.(?<key>\w+)=(?<q>[""'])(?<value>.*)\k<q>$", RegexOptions.Singleline);

		/// <summary>
		/// Only these seven classes are served, and any other name throws Invalid class, even one
		/// that WMI on Windows serves. Each instance below also carries only the few properties
		/// this replacement fills, so asking for any other property throws Not found where WMI
		/// would return its value.
		/// </summary>
		public static IEnumerable<PropertyDataCollection> GetInstances(string className)
		{
			switch ((className ?? "").ToLowerInvariant())
			{
				case "win32_processor":
					return Processors();
				case "win32_diskdrive":
					return DiskDrives();
				case "win32_logicaldisk":
					return LogicalDisks();
				case "win32_computersystem":
					return ComputerSystem();
				case "win32_operatingsystem":
					return OperatingSystem();
				case "win32_groupuser":
					return GroupUsers();
				case "win32_usbcontrollerdevice":
					return UsbControllerDevices();
				default:
					throw new ManagementException("Invalid class");
			}
		}

		// an object path such as win32_logicaldisk.deviceid="C:" binds to the instance whose key has that value
		public static PropertyDataCollection GetObject(string path)
		{
			Match match = ObjectPath.Match(path ?? "");
			if (!match.Success)
				throw new ManagementException("Invalid object path");

			foreach (PropertyDataCollection instance in GetInstances(match.Groups["class"].Value))
			{
				if (ValuesEqual(instance[match.Groups["key"].Value].Value, match.Groups["value"].Value))
					return instance;
			}
			throw new ManagementException("Not found");
		}

		// WMI compares strings and object references without regard to case or to the quote style of the key values
		public static bool ValuesEqual(object value, string literal)
		{
			if (value == null)
				return false;
			return String.Equals(NormalizeReference(Convert.ToString(value, Globalization.CultureInfo.InvariantCulture)),
				NormalizeReference(literal), StringComparison.OrdinalIgnoreCase);
		}

		private static string NormalizeReference(string value)
		{
			Match match = Regex.Match(value, @"^\\\\[^\\]+\\[^:]+:(?<relative>.*)$", RegexOptions.Singleline);
			if (match.Success)
				value = match.Groups["relative"].Value;
			return value.Replace('\'', '"');
		}

		private static string MachineName
		{
			get
			{
				string name = ReadFirstLine("/proc/sys/kernel/hostname") ?? ReadFirstLine("/etc/hostname");
				return String.IsNullOrEmpty(name) ? Environment.MachineName : name;
			}
		}

		private static string Reference(string className, string domain, string name)
		{
			return "\\\\" + MachineName + "\\root\\cimv2:" + className + ".Domain=\"" + domain + "\",Name=\"" + name + "\"";
		}

		// one instance a processor package: /proc/cpuinfo lists each logical processor, with its package's
		// "physical id" where the machine has packages, and its "model name" where the machine names it
		private static IEnumerable<PropertyDataCollection> Processors()
		{
			SortedDictionary<int, string> packages = new SortedDictionary<int, string>();
			Dictionary<string, string> processor = new Dictionary<string, string>();
			foreach (string line in ReadLines("/proc/cpuinfo").Concat(new[] { "" }))
			{
				int colon = line.IndexOf(':');
				if (colon >= 0)
				{
					processor[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					continue;
				}
				if (processor.ContainsKey("processor"))
				{
					int package;
					string id;
					if (!processor.TryGetValue("physical id", out id) || !Int32.TryParse(id, out package))
						package = 0;
					string model;
					processor.TryGetValue("model name", out model);
					if (!packages.ContainsKey(package))
						packages[package] = model;
				}
				processor.Clear();
			}

			foreach (KeyValuePair<int, string> entry in packages)
			{
				PropertyDataCollection cpu = new PropertyDataCollection();
				cpu.Add("DeviceID", "CPU" + entry.Key);
				cpu.Add("Name", entry.Value);
				yield return cpu;
			}
		}

		// the physical disks under /sys/block (loop, ram and other virtual devices are not disk drives)
		private static IEnumerable<PropertyDataCollection> DiskDrives()
		{
			string blockFolder = "/sys/block";
			if (!Directory.Exists(blockFolder))
				yield break;

			uint index = 0;
			foreach (string disk in Directory.GetDirectories(blockFolder).OrderBy(d => d, StringComparer.Ordinal))
			{
				string device = Path.Combine(disk, "device");
				if (!Directory.Exists(device))
					continue;

				string busPath = DevicePath(disk);
				bool usb = busPath.Contains("/usb");
				// InterfaceType comes out only as USB, IDE or SCSI, judged from the device's path
				// on its buses, while WMI's Win32_DiskDrive also reports other types, such as
				// 1394.
				string interfaceType = usb ? "USB" : busPath.Contains("/ata") ? "IDE" : "SCSI";
				bool removable = ReadFirstLine(Path.Combine(disk, "removable")) == "1";
				bool readOnly = ReadFirstLine(Path.Combine(disk, "ro")) == "1";

				string vendor = ReadFirstLine(Path.Combine(device, "vendor"));
				string model = ReadFirstLine(Path.Combine(device, "model"));
				if (vendor != null && vendor.StartsWith("0x", StringComparison.Ordinal))
					vendor = null; // a PCI vendor number, not a name
				if (vendor == "ATA")
					vendor = null; // libata's placeholder; the model names the maker

				List<ushort> capabilities = new List<ushort> { 3 }; // random access
				if (!readOnly)
					capabilities.Add(4); // supports writing
				if (removable)
					capabilities.Add(7); // supports removable media

				PropertyDataCollection drive = new PropertyDataCollection();
				drive.Add("DeviceID", "\\\\.\\PHYSICALDRIVE" + index);
				drive.Add("Index", index);
				drive.Add("Model", model == null ? null : ((vendor == null ? "" : vendor + " ") + model).Trim());
				drive.Add("InterfaceType", interfaceType);
				drive.Add("MediaType", removable ? "Removable Media" : usb ? "External hard disk media" : "Fixed hard disk media");
				drive.Add("Capabilities", capabilities.ToArray());
				index++;
				yield return drive;
			}
		}

		// the mounted file systems, by their mount point
		private static IEnumerable<PropertyDataCollection> LogicalDisks()
		{
			foreach (DriveInfo info in DriveInfo.GetDrives())
			{
				bool ready = info.IsReady;
				PropertyDataCollection disk = new PropertyDataCollection();
				// DeviceID is the mount point, such as /, where WMI gives a drive letter with a
				// colon, such as C:.
				disk.Add("DeviceID", info.Name);
				disk.Add("FreeSpace", ready ? (object)(ulong)info.TotalFreeSpace : null);
				disk.Add("Size", ready ? (object)(ulong)info.TotalSize : null);
				yield return disk;
			}
		}

		private static IEnumerable<PropertyDataCollection> ComputerSystem()
		{
			ulong totalMemory = 0;
			foreach (string line in ReadLines("/proc/meminfo"))
			{
				Match match = Regex.Match(line, @"^MemTotal:\s*(\d+)\s*kB");
				if (match.Success)
					totalMemory = UInt64.Parse(match.Groups[1].Value, Globalization.CultureInfo.InvariantCulture) * 1024;
			}

			PropertyDataCollection system = new PropertyDataCollection();
			system.Add("Name", MachineName);
			system.Add("TotalPhysicalMemory", totalMemory);
			yield return system;
		}

		private static IEnumerable<PropertyDataCollection> OperatingSystem()
		{
			string caption = null;
			string name = null;
			foreach (string line in ReadLines("/etc/os-release"))
			{
				int equals = line.IndexOf('=');
				if (equals < 0)
					continue;
				string value = line.Substring(equals + 1).Trim().Trim('"');
				if (line.StartsWith("PRETTY_NAME=", StringComparison.Ordinal))
					caption = value;
				else if (line.StartsWith("NAME=", StringComparison.Ordinal))
					name = value;
			}

			PropertyDataCollection os = new PropertyDataCollection();
			os.Add("Caption", caption ?? name);
			yield return os;
		}

		// the members of each local group: those /etc/group lists, and the accounts whose primary group it is
		private static IEnumerable<PropertyDataCollection> GroupUsers()
		{
			string machine = MachineName;
			Dictionary<string, List<string>> primaryMembers = new Dictionary<string, List<string>>();
			foreach (string line in ReadLines("/etc/passwd"))
			{
				string[] fields = line.Split(':');
				if (fields.Length < 4)
					continue;
				if (!primaryMembers.ContainsKey(fields[3]))
					primaryMembers[fields[3]] = new List<string>();
				primaryMembers[fields[3]].Add(fields[0]);
			}

			foreach (string line in ReadLines("/etc/group"))
			{
				string[] fields = line.Split(':');
				if (fields.Length < 4)
					continue;

				List<string> members = fields[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
				List<string> primary;
				if (primaryMembers.TryGetValue(fields[2], out primary))
					members.AddRange(primary.Where(user => !members.Contains(user)));

				foreach (string user in members)
				{
					PropertyDataCollection membership = new PropertyDataCollection();
					membership.Add("GroupComponent", Reference("Win32_Group", machine, fields[0]));
					membership.Add("PartComponent", Reference("Win32_UserAccount", machine, user));
					yield return membership;
				}
			}
		}

		// the devices on the USB buses, as WMI names them: USB\VID_vvvv&PID_pppp\serial
		private static IEnumerable<PropertyDataCollection> UsbControllerDevices()
		{
			string devicesFolder = "/sys/bus/usb/devices";
			if (!Directory.Exists(devicesFolder))
				yield break;

			foreach (string device in Directory.GetDirectories(devicesFolder).OrderBy(d => d, StringComparer.Ordinal))
			{
				string vid = ReadFirstLine(Path.Combine(device, "idVendor"));
				string pid = ReadFirstLine(Path.Combine(device, "idProduct"));
				if (vid == null || pid == null)
					continue; // an interface of a device, not a device

				// A device without a serial number gets its sysfs folder name, such as 1-1, where
				// Windows would make up an instance ID.
				string serial = ReadFirstLine(Path.Combine(device, "serial")) ?? Path.GetFileName(device);
				string deviceId = "USB\\\\VID_" + vid.ToUpperInvariant() + "&PID_" + pid.ToUpperInvariant() + "\\\\" + serial;
				PropertyDataCollection usb = new PropertyDataCollection();
				usb.Add("Dependent", "\\\\" + MachineName + "\\root\\cimv2:Win32_PnPEntity.DeviceID=\"" + deviceId + "\"");
				yield return usb;
			}
		}

		// /sys/block/<disk> links to the device's place on its buses, e.g. .../usb1/1-1/.../block/sdb
		private static string DevicePath(string sysFolder)
		{
			IntPtr resolved = realpath(sysFolder, IntPtr.Zero);
			if (resolved == IntPtr.Zero)
				return sysFolder;
			string path = Runtime.InteropServices.Marshal.PtrToStringAnsi(resolved);
			free(resolved);
			return path;
		}

		[Runtime.InteropServices.DllImport("libc", SetLastError = true)]
		private static extern IntPtr realpath(string path, IntPtr resolvedPath);

		[Runtime.InteropServices.DllImport("libc")]
		private static extern void free(IntPtr pointer);

		private static string ReadFirstLine(string path)
		{
			try
			{
				if (!File.Exists(path))
					return null;
				using (StreamReader reader = new StreamReader(path))
				{
					string line = reader.ReadLine();
					return line == null ? null : line.Trim();
				}
			}
			catch (IOException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
		}

		private static IEnumerable<string> ReadLines(string path)
		{
			try
			{
				return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
			}
			catch (IOException)
			{
				return new string[0];
			}
			catch (UnauthorizedAccessException)
			{
				return new string[0];
			}
		}
	}
}
