using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	// Written for the build: declared nowhere; from its caller (the borderless find dialog asks for a drop shadow once built).
	internal static class WindowsShadow
	{
		[StructLayout(LayoutKind.Sequential)]
		private struct Margins
		{
			public int Left, Right, Top, Bottom;
		}

		[DllImport("dwmapi.dll")]
		private static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins margins);

		/// <summary>
		/// Lets the desktop window manager draw its shadow around the form; where there is none (not Windows), the form stays as it is.
		/// </summary>
		public static void ApplyShadows(Form form)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;
			Margins margins = new Margins { Left = 1, Right = 1, Top = 1, Bottom = 1 };
			DwmExtendFrameIntoClientArea(form.Handle, ref margins);
		}
	}
}
