// Stands in for the Windows tool XCOPY.exe, which LauncherUtils.CopyMasterToMyDocuments starts.
// Copies a file or a folder tree with the switches /S /E /C /I /H /R /K /Y as XCOPY does;
// exit codes as XCOPY's: 0 copied, 1 nothing to copy, 4 bad command line or source, 5 a write failed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace XCopy
{
	public static class Program
	{
		private static bool _subdirs;		// /S
		private static bool _emptyDirs;		// /E
		private static bool _continue;		// /C
		private static bool _assumeDir;		// /I: a folder source is always copied into a folder here
		private static bool _hidden;		// /H
		private static bool _readOnly;		// /R
		private static bool _keepAttrs;		// /K
		private static bool _noPrompt;		// /Y
		private static bool _overwriteAll;
		private static int _copied;
		private static bool _writeFailed;

		public static int Main(string[] args)
		{
			List<string> paths = new List<string>();
			foreach (string arg in args)
			{
				// a Unix path also starts with '/': a switch is letters only and names no existing path
				if (Regex.IsMatch(arg, "^/-?[A-Za-z]+$") && !File.Exists(arg) && !Directory.Exists(arg))
				{
					switch (arg.ToUpperInvariant())
					{
						case "/S": _subdirs = true; break;
						case "/E": _subdirs = true; _emptyDirs = true; break;
						case "/C": _continue = true; break;
						case "/I": _assumeDir = true; break;
						case "/H": _hidden = true; break;
						case "/R": _readOnly = true; break;
						case "/K": _keepAttrs = true; break;
						case "/Y": _noPrompt = true; break;
						case "/-Y": _noPrompt = false; break;
						// Any switch other than these eight and /-Y is refused with exit code 4,
						// although XCOPY accepts many more, such as /D or /Q.
						default:
							Console.WriteLine("Invalid switch - " + arg);
							return 4;
					}
				}
				else
				{
					paths.Add(arg);
				}
			}
			if (paths.Count < 1 || paths.Count > 2)
			{
				Console.WriteLine(paths.Count < 1 ? "Invalid number of parameters" : "Too many parameters - " + paths[2]);
				return 4;
			}

			string src = Path.GetFullPath(paths[0]);
			string dst = Path.GetFullPath(paths.Count > 1 ? paths[1] : ".");
			try
			{
				if (Directory.Exists(src))
				{
					Directory.CreateDirectory(dst);
					CopyDirectory(new DirectoryInfo(src), dst);
				}
				else if (File.Exists(src))
				{
					// A file copied to a path that does not exist is written under that name,
					// where XCOPY would first ask whether the path names a file or a folder.
					string target = Directory.Exists(dst) ? Path.Combine(dst, Path.GetFileName(src)) : dst;
					CopyFile(new FileInfo(src), target);
				}
				else
				{
					Console.WriteLine("File not found - " + Path.GetFileName(src));
					Console.WriteLine("0 File(s) copied");
					return 4;
				}
			}
			catch (OperationCanceledException)
			{
				// a write failed without /C
			}

			Console.WriteLine("{0} File(s) copied", _copied);
			if (_writeFailed)
				return 5;
			return _copied > 0 ? 0 : 1;
		}

		private static void CopyDirectory(DirectoryInfo src, string dst)
		{
			foreach (FileInfo file in src.GetFiles())
			{
				if (!_hidden && (file.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
					continue;
				CopyFile(file, Path.Combine(dst, file.Name));
			}
			if (!_subdirs)
				return;
			foreach (DirectoryInfo dir in src.GetDirectories())
			{
				if (!_hidden && (dir.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
					continue;
				string subDst = Path.Combine(dst, dir.Name);
				if (_emptyDirs)
					Directory.CreateDirectory(subDst);
				CopyDirectory(dir, subDst);
			}
		}

		private static void CopyFile(FileInfo src, string dst)
		{
			try
			{
				if (File.Exists(dst))
				{
					if (!_noPrompt && !_overwriteAll && !AskOverwrite(dst))
						return;
					FileAttributes attrs = File.GetAttributes(dst);
					if ((attrs & FileAttributes.ReadOnly) != 0)
					{
						if (!_readOnly)
							throw new UnauthorizedAccessException("Access denied");
						File.SetAttributes(dst, attrs & ~FileAttributes.ReadOnly);
					}
				}
				Directory.CreateDirectory(Path.GetDirectoryName(dst));
				Console.WriteLine(src.FullName);
				File.Copy(src.FullName, dst, true);
				SetLastWriteTimeUtc(dst, src.LastWriteTimeUtc);
				if (!_keepAttrs)
					File.SetAttributes(dst, File.GetAttributes(dst) & ~FileAttributes.ReadOnly);
				_copied++;
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				Console.WriteLine("{0} - {1}", ex.Message, src.FullName);
				_writeFailed = true;
				if (!_continue)
					throw new OperationCanceledException();
			}
		}

		// XCOPY keeps a file's write time to the 100 ns tick; Mono's File.SetLastWriteTimeUtc keeps microseconds only
		private static void SetLastWriteTimeUtc(string path, DateTime time)
		{
			long unixTicks = time.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
			Timespec[] times = new Timespec[2];
			times[0].tv_nsec = UTIME_OMIT;
			times[1].tv_sec = unixTicks / TimeSpan.TicksPerSecond;
			times[1].tv_nsec = (unixTicks % TimeSpan.TicksPerSecond) * 100;
			if (utimensat(AT_FDCWD, path, times, 0) != 0)
				File.SetLastWriteTimeUtc(path, time);
		}

		private const int AT_FDCWD = -100;
		private const long UTIME_OMIT = (1L << 30) - 2;

		[StructLayout(LayoutKind.Sequential)]
		private struct Timespec
		{
			public long tv_sec;
			public long tv_nsec;
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int utimensat(int dirfd, string pathname, [In] Timespec[] times, int flags);

		private static bool AskOverwrite(string dst)
		{
			Console.Write("Overwrite {0} (Yes/No/All)? ", dst);
			string answer = (Console.ReadLine() ?? string.Empty).Trim().ToUpperInvariant();
			_overwriteAll = answer.StartsWith("A");
			return _overwriteAll || answer.StartsWith("Y");
		}
	}
}
