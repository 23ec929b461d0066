// Written for the build: the window calls of Teltavik.Slp.UI.Win32, with the members its callers
// in the SLP programs use.
using System;
using System.Runtime.InteropServices;

namespace Teltavik.Slp.UI.Win32
{
	/// <summary>
	/// Calls into user32 to show and raise another program's window. Where there is no user32
	/// (Mono off Windows) they do nothing and return false.
	/// </summary>
	public static class WindowsAPI
	{
		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern bool NativeShowWindow(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		private static extern bool NativeSetForegroundWindow(IntPtr hWnd);

		public static bool ShowWindow(IntPtr hWnd, ShowWindowStyles nCmdShow)
		{
			try
			{
				return NativeShowWindow(hWnd, (int)nCmdShow);
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			try
			{
				return NativeSetForegroundWindow(hWnd);
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
		}
	}
}
