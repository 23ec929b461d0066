/*
 * Declares GDI device-context calls through P/Invoke.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal static class GdiNative
  {
    /// <summary>
    /// Returns IntPtr.Zero on failure; because SetLastError is set, Marshal.GetLastWin32Error can
    /// then read the error code.
    /// </summary>
    [DllImport("gdi32.dll", EntryPoint = "CreateDC", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr CreateDC(
      string lpszDriver,
      string lpszDeviceName,
      string lpszOutput,
      HandleRef lpInitData);

    [DllImport("gdi32.dll", EntryPoint = "ResetDC", CharSet = CharSet.Auto)]
    public static extern IntPtr ResetDC(IntPtr hdc, IntPtr lPInitData);

    /// <summary>
    /// The HandleRef keeps the managed owner of hdc alive until the native call returns.
    /// </summary>
    [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern int GetDeviceCaps(HandleRef hdc, int nIndex);
  }
}
