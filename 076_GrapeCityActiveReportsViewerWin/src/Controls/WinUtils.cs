/*
 * Win32 and DWM interop used by the controls: window style and message constants, rounded-corner
 * attribute values, and imports from dwmapi.dll. CheckAeroEnabled reports whether desktop
 * composition is currently on.
 */
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal static class WinUtils
	{

		public const int CS_DROPSHADOW = 0x00020000;

		public const int WM_NCPAINT = 0x85; //133

		/// <summary>
		/// Enum members take the values 0 to 3 in the order listed.
		/// </summary>
		public enum DWM_WINDOW_CORNER_PREFERENCE { DWMWCP_DEFAULT = 0, DWMWCP_DONOTROUND, DWMWCP_ROUND, DWMWCP_ROUNDSMALL };

		// Available from Windows 11 Build 22000
		public enum DWMWINDOWATTRIBUTE
		{
			DWMWA_WINDOW_CORNER_PREFERENCE = 33
		}

		[DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
		public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);
		[DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
		public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);
		[DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
		public static extern int DwmIsCompositionEnabled(ref int pfEnabled);

		/// <summary>
		/// Field order matches the native MARGINS layout passed by reference to
		/// DwmExtendFrameIntoClientArea.
		/// </summary>
		public struct MARGINS
		{
			public int leftWidth;
			public int rightWidth;
			public int topHeight;
			public int bottomHeight;
		}

		public static bool CheckAeroEnabled()
		{
			// DWM composition exists only on Windows 6 and later, so other systems report
			// false without calling dwmapi.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6) // Vista and Later
			{
				// m starts at 0 and the call's return code is ignored, so a call that leaves m
				// unchanged makes the method return false.
				var m = 0;
				DwmIsCompositionEnabled(ref m);
				return m == 1;
			}
			return false;
		}
	}
}
