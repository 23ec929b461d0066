///<summary>
/// Imports from user32.dll
///</summary>
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal class NativeMethods2
	{
		/// <summary>
		/// Win32 window message identifiers, for use with SendMessage or when handling window
		/// messages.
		/// </summary>
		public const int WM_ERASEBKGND = 0x14;
		public const int WM_PAINT = 0x0F;
		public const int WM_NC_PAINT = 0x85;
		public const int WM_PRINTCLIENT = 0x318;
		public const int WM_MOUSEMOVE = 0x200;
		public const int WM_MOUSELEAVE = 0x2A3;

		/// <summary>
		/// Binds the ANSI entry point. SetLastError lets Marshal.GetLastWin32Error report a
		/// failure.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
		public static extern int SendMessage(nint hWnd, int msg, nint wParam, nint lParam);

		/// <summary>
		/// Returns a device context for the whole window, including the non-client area.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "GetWindowDC")]
		public static extern nint GetWindowDC(nint hWnd);

		/// <summary>
		/// Releases a context from GetWindowDC; each one obtained must be released.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "ReleaseDC")]
		public static extern int ReleaseDC(nint hWnd, nint hDC);

		/// <summary>
		/// A private constructor keeps the class from being created; it holds only static members.
		/// </summary>
		private NativeMethods2()
		{
		}
	}
}
