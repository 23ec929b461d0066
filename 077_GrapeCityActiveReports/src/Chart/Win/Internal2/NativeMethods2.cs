/*
 * Win32 message numbers and user32 imports that the flat controls' WndProc overrides use to paint
 * their own borders; GetWindowDC gives a device context covering the whole window, border
 * included, and each one must be returned with ReleaseDC.
 */
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	/// <summary>
	/// Wrappers for some windows messages and APIs for flat embossment.
	/// </summary>
	internal class NativeMethods2
	{
		public const int WM_ERASEBKGND = 0x14;
		public const int WM_PAINT = 0x0F;
		public const int WM_NC_PAINT = 0x85;
		public const int WM_PRINTCLIENT = 0x318;
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_MOUSELEAVE = 0x02A3;

		[ DllImport( "user32.dll", EntryPoint = "SendMessageA", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall) ]
		 public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);
		
		[ DllImport( "user32" )]
		public static extern IntPtr GetWindowDC( IntPtr hWnd );

		[ DllImport( "user32" )]
		public static extern int ReleaseDC( IntPtr hWnd, IntPtr hDC );

		/// <summary>
		/// The private constructor stops instances being made, so the class only holds static
		/// members.
		/// </summary>
		private NativeMethods2()
		{
		}
	}
}
