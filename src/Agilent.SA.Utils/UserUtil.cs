using System;

namespace Agilent.SA.Utils
{
	public static class UserUtil
	{
		/// <summary>
		/// The machine's program-files folder, as the environment gives it; a 32-bit process on a 64-bit
		/// Windows sees the x86 folder as ProgramFiles, so ProgramW6432 names the native one there.
		/// </summary>
		public static string GetProgramFilesPath()
		{
			string path = Environment.GetEnvironmentVariable("ProgramW6432");
			if (String.IsNullOrEmpty(path))
				path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			return path;
		}

		/// <summary>
		/// The folder of 32-bit programs: Program Files (x86) on a 64-bit Windows, else the program-files folder.
		/// </summary>
		public static string Get32BitProgramFilesPath()
		{
			string path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			if (String.IsNullOrEmpty(path))
				path = GetProgramFilesPath();
			return path;
		}
	}
}
