/*
 * Declares P/Invoke bindings to three gdi32 device-context functions, so managed code can create a
 * device context, reset it with new device settings and query its capabilities.
 */
using System;
using System.Runtime.InteropServices;


namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class GdiNative
    {
        /// <summary>
        /// SetLastError lets callers read Marshal.GetLastWin32Error after a zero handle comes back.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateDC", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CreateDC([MarshalAs(UnmanagedType.LPTStr)] string lpszDriver, [MarshalAs(UnmanagedType.LPTStr)] string lpszDeviceName, [MarshalAs(UnmanagedType.LPTStr)] string lpszOutput, HandleRef devMode);
        [DllImport("gdi32.dll", EntryPoint = "ResetDC", CharSet = CharSet.Auto)]
        public static extern IntPtr ResetDC(IntPtr hDC, IntPtr pDevMode);

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern int GetDeviceCaps(HandleRef hDC, int nIndex);
    }
}
