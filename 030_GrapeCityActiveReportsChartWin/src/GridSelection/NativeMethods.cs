/*
 * Declares the user32 entry points and Win32 message numbers that the flat controls use for custom
 * painting: getting and releasing a whole-window device context and sending a message
 * synchronously.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	internal class NativeMethods
	{
		/// <summary>
		/// The private constructor means the class cannot be created from outside; it holds only
		/// static members.
		/// </summary>
		private NativeMethods()
		{
		}

		/// <summary>
		/// Binds the ANSI entry point; FlatComboBox uses it to send WM_ERASEBKGND with the window
		/// DC as wParam.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

		public const int WM_ERASEBKGND = 0x14;
		public const int WM_PAINT = 0x0F;
		public const int WM_NC_PAINT = 0x85;
		public const int WM_PRINTCLIENT = 0x0318;
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_MOUSELEAVE = 0x02A3;

		[ DllImport( "user32", EntryPoint = "GetWindowDC" )]
		public static extern IntPtr GetWindowDC( IntPtr hWnd);

		[ DllImport( "user32", EntryPoint = "ReleaseDC" )]
		public static extern int ReleaseDC(
			IntPtr hWnd, 
			IntPtr hDC
			); 
	}
}
