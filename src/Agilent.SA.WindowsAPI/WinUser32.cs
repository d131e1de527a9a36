using System;
using System.Runtime.InteropServices;

namespace Agilent.SA.WindowsAPI
{
	/// <summary>
	/// user32.dll window functions: find a top-level window by class or caption, send it a message.
	/// </summary>
	public static class WinUser32
	{
		public enum WindowMessages
		{
			WM_SYSCOMMAND = 0x0112,
		}

		public enum GenericSystemCommands
		{
			SC_CLOSE = 0xF060,
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr SendMessageA(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
	}
}
