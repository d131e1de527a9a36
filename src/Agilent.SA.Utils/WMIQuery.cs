/*
 * Gathers facts about the local machine through WMI and the file system: disk models and interface
 * types, whether the main fixed disk looks solid-state, the processor name, local group
 * membership, free space, installed memory, USB device presence, the OS caption, and removable
 * drives and alignment backup files. One lazily created instance is reached through Instance, and
 * its constructor runs the disk and CPU queries once, so HddInfo, IsSSD and CpuName are filled
 * before any caller sees the object. Most WMI calls run inside a Task that is started and then
 * waited on, so each public method stays synchronous while the query runs on a pool thread. The
 * removable-drive helpers are chained: GetRemovableDriveWritable calls GetRemovableDriveInfo,
 * which filters RemovableDrives, which reads SafeGetDrives.
 */
using Agilent.SA.InstInterfaces;
using Agilent.SA.SystemInternal;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace Agilent.SA.Utils
{
	public class WMIQuery
	{
		/// <summary>
		/// Volatile so that the unlocked first check in Instance sees a fully published object from
		/// another thread.
		/// </summary>
		private static volatile WMIQuery _instance;

		/// <summary>
		/// Upper-cased list of non-USB disks as Model;InterfaceType entries joined by '|', in
		/// ascending disk Index order, for example MODELA;SCSI|MODELB;IDE for disks 0 and 1.
		/// </summary>
		public string HddInfo { get; private set; }
		/// <summary>
		/// True only when the first disk that is neither removable nor USB has a model containing
		/// one of the SolidStateDisks entries.
		/// </summary>
		public bool IsSSD { get; private set; }
		public string CpuName { get; private set; }

		/// <summary>
		/// Matched against the upper-cased disk model, so every entry must stay upper case to be
		/// found.
		/// </summary>
		private readonly string[] SolidStateDisks = new string[] {"INTEL", "SAMSUNG", "SANDISK", "UNIGEN"};
		
		/// <summary>
		/// Cache for GetOsDescription; it stays null until the first call and is reused once it is
		/// non-empty.
		/// </summary>
		string _osDescription;

		/// <summary>
		/// An explicit static constructor keeps the type from being marked beforefieldinit, so
		/// static initialization waits for first use of the type.
		/// </summary>
		static WMIQuery()
		{
		}

		private WMIQuery()
		{
			// Same lock that Instance holds while calling this constructor; monitor locks are
			// reentrant, so taking it again on the same thread does not block.
			lock(typeof(WMIQuery))
			{
				InitHddInfo();
				InitCPUInfo();
			}

		}

		public static WMIQuery Instance
		{
			get
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops two racing threads from both constructing it.
				if (_instance == null)
				{
					lock (typeof(WMIQuery))
					{
						if (_instance == null)
							_instance = new WMIQuery();
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Tests substrings of CpuName in a fixed order and returns on the first match, so order
		/// matters: the broader substring tested last would also match names caught by the longer
		/// one tested second. An empty CpuName, left by a failed query, matches nothing and yields
		/// Generic.
		/// </summary>
		public CpuType GetCpuType()
		{
			if (CpuName.Contains("T2500"))
				return CpuType.Nimitz2;
			if (CpuName.Contains("Celeron(R) M"))
				return CpuType.Nimitz2sLC;
			if (CpuName.Contains("Pentium(R) M"))
				return CpuType.Nimitz1;
			if (CpuName.Contains("i7 CPU       L 620"))
				return CpuType.NimitzHPSPlus;
			if (CpuName.Contains("P4505"))
				return CpuType.NimitzLCPlus;
			if (CpuName.Contains("i7-3615QE"))
				return CpuType.Nimitz3HP;
			if (CpuName.Contains("Celeron(R) "))
				return CpuType.Nimitz3LC;

			return CpuType.Generic;
		}

		private void InitCPUInfo()
		{
			// Set before the query so CpuName is never null, even when the task fails before
			// assigning it.
			CpuName = "";

			Task task = new Task(() =>
			{
				try
				{
					ManagementClass mgmtClass = new ManagementClass("Win32_Processor");
					ManagementObjectCollection mgmtObjectCollection = mgmtClass.GetInstances();

					foreach (ManagementObject mgmtObject in mgmtObjectCollection)
					{
						// With several processor instances each pass overwrites the previous
						// value, so the last instance's Name is kept.
						CpuName = mgmtObject.Properties["Name"].Value.ToString() ?? "";
						mgmtObject.Dispose();
					}
					mgmtObjectCollection.Dispose();
					mgmtClass.Dispose();
				}
				catch (Exception)
				{
					CpuName = "";
				}
			});
			task.Start();
			task.Wait();
		}

		/// <summary>
		/// Lists the Win32_GroupUser rows whose GroupComponent is the named group on this machine,
		/// and returns true as soon as one PartComponent path contains Name="userName".
		/// </summary>
		public bool FindUserinLocalGroup(string userName, string groupName)
		{
			// the group name is placed inside a WQL query; reject characters that would alter it
			if (groupName == null || groupName.IndexOfAny(new[] { '\'', '"', '\\' }) >= 0)
				return false;

			Task<bool> task = new Task<bool>(
				() =>
					{
						bool retVal = false;
						var queryString = "Name=\"" + userName + "\"";
						// For machine PC1 and group Users this gives
						// GroupComponent="Win32_Group.Domain='PC1',Name='Users'".
						var reportUrn = "GroupComponent=\"Win32_Group.Domain='" + Environment.MachineName + "',Name='" + groupName + "'\"";
						var query = new WqlObjectQuery("Select * from Win32_GroupUser where " + reportUrn);

						using (var searcher = new ManagementObjectSearcher(query))
						{
							foreach (ManagementObject mo in searcher.Get())
							{
								var part = mo["PartComponent"] as string;
								if (part != null && part.IndexOf(queryString) != -1)
								{
									retVal = true;
									break;
								}
							}
						}
						return retVal;
					});
			task.Start();
			// Result blocks until the query ends; an exception from WMI reaches the caller wrapped
			// in an AggregateException.
			return task.Result;
		}

		/// <summary>
		/// Reads every Win32_DiskDrive record into a list sorted by Index, builds HddInfo from the
		/// non-USB disks, then picks the main disk to decide IsSSD.
		/// </summary>
		private void InitHddInfo()
		{
			Task task = new Task(() =>
								{
									StringBuilder sb = new StringBuilder();
									SortedList<uint, InstDiskDriveInfo> disks = new SortedList<uint, InstDiskDriveInfo>();
									
									try
									{
                                       
										using (var diskSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
										{
											foreach (ManagementObject diskRecord in diskSearcher.Get())
											{
												InstDiskDriveInfo diskInfo = GetHddInfo(diskRecord);
												// A duplicate Index makes Add throw; control goes to
												// the catch, and the disks added so far are still
												// used for the IsSSD check below.
												disks.Add(diskInfo.Index, diskInfo);
											}
										}

										// build the string of disks for the performance monitor
										foreach (InstDiskDriveInfo disk in disks.Values)
										{
											// don't get the USB drive, as we don't want that included in the performance monitor data
											if (!disk.InterfaceType.Contains("USB"))
											{
												if (sb.Length > 0)
													sb.Append("|");

												sb.Append(disk.Model);
												sb.Append(";");
												sb.Append(disk.InterfaceType);
											}
										}
									}
									catch (Exception)
									{
										HddInfo = "";
									}

									// Runs after the try and the catch alike, so HddInfo ends up
									// as whatever the builder held, upper-cased.
									HddInfo = sb.ToString().ToUpper();

									IsSSD = false;
									// D O N'T get the USB drive or a removable one
									InstDiskDriveInfo mainDisk = null;
									// Disks are visited in ascending Index order, so the main disk
									// is the lowest-indexed one that is neither removable nor USB.
									foreach (InstDiskDriveInfo disk in disks.Values)
									{
										if (!disk.Removable && !disk.InterfaceType.Contains("USB"))
                                        {
                                            mainDisk = disk;
                                            break;
                                        }
									}

								    if (mainDisk != null)
								    {
								        string modelAllCaps = mainDisk.Model.ToUpper();
								        foreach (string ssdame in SolidStateDisks)
								        {
								            if (modelAllCaps.Contains(ssdame))
								            {
								                IsSSD = true;
								                // Leaves the task body at the first matching entry;
								                // IsSSD has already been set.
								                return;
								            }

								        }

								    }


								});
			task.Start();
			task.Wait();

		}

		/// <summary>
		/// Copies one Win32_DiskDrive record into an InstDiskDriveInfo on its own task and waits
		/// for it. InterfaceType is upper-cased so the Contains("USB") tests in InitHddInfo match
		/// whatever case WMI reports.
		/// </summary>
		InstDiskDriveInfo GetHddInfo(ManagementObject wmiObj)
		{
			Task<InstDiskDriveInfo> task = new Task<InstDiskDriveInfo>(() =>
			{
				InstDiskDriveInfo diskInfo = new InstDiskDriveInfo();
                
				try
				{
					// If Index is missing or cannot be unboxed to uint, a debug assert fires and
					// Index keeps its default of 0.
					diskInfo.Index = (uint)wmiObj.GetPropertyValue("Index");
				}
				catch(Exception ex)
				{
					AssertUtil.DebugAssert("SystemUtils.GetHddInfo()", false, "Error getting disk drive information", "Could not get Index property", ex);
				}

				diskInfo.MediaType = GetWmiObjectPropertyAsString(wmiObj, "MediaType");
				diskInfo.Model = GetWmiObjectPropertyAsString(wmiObj, "Model");
				diskInfo.InterfaceType = GetWmiObjectPropertyAsString(wmiObj, "InterfaceType").ToUpper();
				diskInfo.Removable = false; // this is the default and the default is overridden in the 'try' block
				try
				{
					// Removable is set only when the Capabilities array includes feature code 7; a
					// missing or unreadable array leaves the disk fixed.
					ushort[] capabsNum = (ushort[])wmiObj.GetPropertyValue("Capabilities");

					if (capabsNum != null)
					{
						foreach (ushort featureCode in capabsNum)
						{
							if (featureCode == 7)
							{
								diskInfo.Removable = true; // this is the most direct check
								break;
							}
						}
					}
				}
				catch
				{
					// don't care - it'll be no-removable - just a little extra information
				}

				return diskInfo;
			});
			task.Start();
			return task.Result;
		}


		/// <summary>
		/// Returns string.Empty when the property is missing, null or throws on access, so callers
		/// can call ToUpper and Contains on the result without a null check.
		/// </summary>
		private string GetWmiObjectPropertyAsString(ManagementObject wmiObject, string propertyName)
		{
			string propertyString = string.Empty;
			try
			{
				object propertyValue = wmiObject.GetPropertyValue(propertyName);
				if (propertyValue != null)
					propertyString = propertyValue.ToString();
			}
			catch
			{
				// do nothing and return defective value
			}
			return propertyString;
		}

		/// <summary>
		/// Throws when the source file is larger than the free space on the target file's drive.
		/// Because the check runs inside a waited Task, the exception reaches the caller wrapped in
		/// an AggregateException.
		/// </summary>
		public void CheckFreeSpace(FileInfo targetFile, FileInfo sourceFile)
		{
			Task task = new Task(() =>
			{

				// The root C:\ becomes C:, the DeviceID form used by win32_logicaldisk.
				string driveLetter = targetFile.Directory.Root.ToString().Replace("\\", "");

				ManagementObject driveInfo = new ManagementObject("win32_logicaldisk.deviceid=\"" + driveLetter + "\"");
				driveInfo.Get();

				long freeSpace = Int64.Parse(driveInfo["FreeSpace"].ToString());
				driveInfo.Dispose();
				if (sourceFile.Length > freeSpace)
				{
					// Sizes use integer division by 1024*1024, so 5,767,168 bytes shows as 5MB.
					string errMsg = "Not enough disk space available on " + driveLetter + Environment.NewLine +
									"Space available = " + (freeSpace / (1024 * 1024)).ToString(CultureInfo.InvariantCulture) + "MB" + Environment.NewLine +
									"File Size = " + (sourceFile.Length / (1024 * 1024)).ToString(CultureInfo.InvariantCulture) + "MB" + Environment.NewLine;
					throw new System.Exception(errMsg);
				}
			});
			task.Start();
			task.Wait();
		}

		/// <summary>
		/// Adds TotalPhysicalMemory over every Win32_ComputerSystem row in the local CIMV2
		/// namespace and returns the total.
		/// </summary>
		public ulong GetTotalPhysicalMemory()
		{
			Task<ulong> task = new Task<ulong>(() =>
			{

													ulong installMem = 0;
													ConnectionOptions connection = new ConnectionOptions();
													connection.Username = null;
													ManagementScope scope = new ManagementScope("\\\\" + Environment.MachineName + "\\root\\CIMV2", connection);
													ObjectQuery query = new ObjectQuery("select TotalPhysicalMemory from Win32_ComputerSystem");
													using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
													{
														ManagementObjectCollection objects = searcher.Get();
														foreach (ManagementObject result in objects)
														{
															installMem += Convert.ToUInt64(result["TotalPhysicalMemory"], CultureInfo.InvariantCulture);
														}
													}

													return installMem;
			});
			task.Start();
			return task.Result;
		}

		/// <summary>
		/// Formats the IDs as four-digit upper-case hex, so vid 0x1A2B becomes VID_1A2B, then
		/// returns true when a USB controller's Dependent path contains both the VID and the PID
		/// token.
		/// </summary>
		public bool GetHidConnected(ushort vid, ushort pid)
		{
			const string vidToken = "VID_";
			const string pidToken = "PID_";
			string vidAsString = vidToken + vid.ToString("X4");
			string pidAsString = pidToken + pid.ToString("X4");
			Task<bool> task = new Task<bool>(() =>
			{
				const string wmiQueryString = "SELECT dependent FROM Win32_USBControllerDevice";

				using (var searcher = new ManagementObjectSearcher(wmiQueryString))
				{
					// loop through devices looking for matching VID and PID
					foreach (ManagementObject device in searcher.Get())
					{
						string dependent = (string)device["Dependent"];
						// if we match both then we've found the device
						if (dependent.Contains(vidAsString) && dependent.Contains(pidAsString))
							// device is connected via USB
						{
							return true;
						}
					}
				}

				// if we get here we didn't find the device
				return false;
			});
			task.Start();
			return task.Result;
		}

		/// <summary>
		/// Uses the first Caption row, trimmed, plus a bitness suffix. On failure it logs and falls
		/// back on the OS major version: 6.1 gives Windows Embedded Standard 7, and 6.2 or higher
		/// gives the Windows 10 text. A version with no case leaves the description null, so only
		/// the suffix is returned.
		/// </summary>
		public string GetOsDescription()
		{
			if (!String.IsNullOrEmpty(_osDescription))
				return _osDescription;

			try
			{
				using (var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
				{
					foreach (ManagementObject os in searcher.Get())
					{
						// Expected in Win 7SP1 64bit: Microsoft Windows 7 Ultimate
						_osDescription = os["Caption"].ToString().Trim();
						break;
					}
				}

				_osDescription = AppendBitVersionDescription(_osDescription);
				return _osDescription;
			}
			catch (Exception ex)
			{
				MessageLogger.Instance.PublishException("Exception while attempting to retrieve OS description", ex, EventLogEntryType.Error);

				// Default to an win general OS description
				int version = Environment.OSVersion.Version.Major;
				switch (version)
				{
					case 10:
						_osDescription = "Windows 10 Enterprise LTSB";
						break;
					case 6:
						_osDescription = Environment.OSVersion.Version.Minor > 1 ? "Windows 10 Enterprise LTSB" : "Windows Embedded Standard 7";
                        break;
					case 5:
						_osDescription = "Windows XP Pro for Embedded Systems";
						break;
					default:
						break;
				}

				_osDescription = AppendBitVersionDescription(_osDescription);
				return _osDescription;
			}
		}

		private string AppendBitVersionDescription(string desc)
		{
			if (Environment.Is64BitOperatingSystem)
				return desc + ", 64 bit OS";
			else
				return desc + ", 32 bit OS";
		}

		/// <summary>
		/// Keeps only drives of type Removable; the list is empty when the drives cannot be listed.
		/// </summary>
		public List<DriveInfo> RemovableDrives()
		{
			List<DriveInfo> removables = new List<DriveInfo>();
			foreach (DriveInfo drive in SafeGetDrives())
			{
				if (drive.DriveType == DriveType.Removable)
					removables.Add(drive);
			}
			return removables;
		}

		/// <summary>
		/// Press against attached removable drivers for a match on the passed in drive letter.
		/// </summary>
		/// <param name="letter">some drive letter</param>
		/// <returns>a drive info if it is a removable drive, null otherwise.</returns>
		public DriveInfo GetRemovableDriveInfo(string letter)
		{
			// The input is upper-cased and trimmed, and a drive matches when its root path
			// contains it, so e returns the drive rooted at E:\.
			letter = letter.ToUpper().Trim();
			try
			{
				foreach (DriveInfo info in RemovableDrives())
				{
					if (info.RootDirectory.FullName.Contains(letter))
						return info;
				}
			}
			catch (PathTooLongException ptlEx)
			{
				MessageLogger.Instance.PublishException("Failed to access root directory's full name", ptlEx);
			}
			catch (System.Security.SecurityException secEx)
			{
				MessageLogger.Instance.PublishException("Failed to access root directory's full name", secEx);
			}
			return null;
		}

		public bool GetRemovableDriveWritable(string letter)
		{
			bool hasRightToWrite = false;
			bool deniedRightToWrite = false;

			DriveInfo info = GetRemovableDriveInfo(letter);
			if (info != null)
			{
				// The root E:\ becomes E:\. so the access check is read from the drive's root
				// directory.
				letter = info.RootDirectory.FullName + ".";

				DirectorySecurity dSecurity = null;
				try
				{
					dSecurity = Directory.GetAccessControl(letter);
				}
				catch (Exception ex1)
				{
					MessageLogger.Instance.PublishException("Failed to retrieve directory security information", ex1);
				}
				if (dSecurity == null)
					return false;

				AuthorizationRuleCollection acl = dSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
				if (acl == null)
					return false;

				// FileSystemRights.Write is a combination of flags, so a rule counts only when it
				// carries all of them. A single matching Deny rule makes the result false,
				// whatever Allow rules exist.
				foreach (FileSystemAccessRule rule in acl)
				{
					if ((rule.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
					{
						if (rule.AccessControlType == AccessControlType.Allow)
						{
							hasRightToWrite = true;
						}
						else if (rule.AccessControlType == AccessControlType.Deny)
						{
							deniedRightToWrite = true;
						}
					}
				}
			}
			return ((hasRightToWrite) && (!deniedRightToWrite));
		}

		/// <summary>
		/// Collects *.bak.xml files from the top-level Align* folders of ready drives whose volume
		/// label matches one of the labels exactly, case included, skipping CurrentPhysics files.
		/// It then adds every *.bak.xml file from the AlignmentBackups folder under the user's
		/// Documents folder, without that filter.
		/// </summary>
		public List<string> FindAllAlignDataBackups()
		{
			List<string> alignBackups = new List<string>(); // note: getting each path name per found backup
			List<DriveInfo> removables = new List<DriveInfo>();
			// N O T E:  the VolumeLabel has to be CAL_BACKUP for /backup (use all caps, SAVINST required all caps)
			List<string> labels = new List<string>(new[] { "CAL_BACKUP", "Calibration" });

			foreach (DriveInfo info in SafeGetDrives())
			{
				if (info.IsReady)
				{ // IsReady protects against a CDDrive with no media, etc. avoid throwing an Exception
					try
					{
						if (labels.Contains(info.VolumeLabel))
						{
							foreach (string folder in Directory.GetDirectories(info.RootDirectory.FullName, "Align*", SearchOption.TopDirectoryOnly))
							{
								foreach (string file in Directory.GetFiles(folder, "*.bak.xml", SearchOption.TopDirectoryOnly))
								{
									if (!file.Contains("CurrentPhysics")) // not included in backups
										alignBackups.Add(file);
								}
							}
						}
					}
					catch (Exception ex)
					{
						// An error on one drive is logged and the scan moves on to the next drive.
						MessageLogger.Instance.PublishException(ex);
					}
				}
			}
			string myPersonal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string backupCalibrationFilesPath = Path.Combine(myPersonal, @"AlignmentBackups");
			if (Directory.Exists(backupCalibrationFilesPath))
			{
				try
				{
					foreach (string file in Directory.GetFiles(backupCalibrationFilesPath, "*.bak.xml", SearchOption.TopDirectoryOnly))
					{
						alignBackups.Add(file);
					}
				}
				catch (Exception exd)
				{
					MessageLogger.Instance.PublishException("Failed to process Alignmentbackups folder", exd);
				}
			}

			return alignBackups;
		}

		/// <summary>
		/// Returns an empty array when the drive list cannot be read for I/O or access reasons;
		/// other exceptions propagate.
		/// </summary>
		private DriveInfo[] SafeGetDrives()
		{
			DriveInfo[] drives = new DriveInfo[0];
			try
			{
				return DriveInfo.GetDrives();
			}
			catch (IOException ioEx)
			{
				MessageLogger.Instance.PublishException("Failed to retrieve system drives", ioEx);
			}
			catch (UnauthorizedAccessException uaEx)
			{
				MessageLogger.Instance.PublishException("Failed to retrieve system drives", uaEx);
			}
			return drives;
		}

		#region InnerClass

		/// <summary>
		/// Holds one disk record; ToString gives #0; &lt;model&gt;; SCSI; Fixed; &lt;media
		/// type&gt;.
		/// </summary>
		class InstDiskDriveInfo
		{
			// same as ManagementObject

			public uint Index;
			public string InterfaceType;
			public string MediaType;
			public string Model;
			public bool Removable;

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();

				sb.Append("#");
				sb.Append(Index);

				sb.Append("; ");
				sb.Append(Model);

				sb.Append("; ");
				sb.Append(InterfaceType);

				if (Removable)
				{
					sb.Append("; Removable");
				}
				else
				{
					sb.Append("; Fixed");
				}

				sb.Append("; ");
				sb.Append(MediaType);

				return sb.ToString();
			}
		}

		#endregion

	}
}
