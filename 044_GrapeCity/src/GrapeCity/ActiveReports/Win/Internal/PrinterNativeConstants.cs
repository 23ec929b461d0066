/*
 * Win32 spooler, GDI and DEVMODE constant values shared by the printing code, plus a HandleRef
 * around a null pointer for calls that take no buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal static class PrinterNativeConstants
	{
		public const int PASSTHROUGH = 19;
		public const int STANDARD_RIGHTS_REQUIRED = 983040;
		public const int PRINTER_ACCESS_ADMINISTER = 4;
		public const int PRINTER_ACCESS_USE = 8;
		/// <summary>
		/// Equals the sum of the three constants above it: 983040 + 4 + 8.
		/// </summary>
		public const int PRINTER_ALL_ACCESS = 983052;

		public const int DM_DEFAULTSOURCE = 512;
		public const int DM_ORIENTATION = 1;

		public const int PHYSICALOFFSETX = 112;
		public const int PHYSICALOFFSETY = 113;

		public static HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);
	}
}
