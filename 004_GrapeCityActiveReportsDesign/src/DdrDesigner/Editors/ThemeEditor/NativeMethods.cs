/*
 * Finds the border color of a themed combo box drop-down button through the Windows visual styles
 * API, falling back to the system ActiveBorder color. IsAppThemed gates the theme query on the OS
 * version and the Comctl32 major version. ActiveBorderColor caches the first non-empty result in a
 * static field.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor;

internal static class NativeMethods
{
    private const string COMCTL32 = "Comctl32.dll";

    /// <summary>
    /// Returns 0 on success. The caller must set cbSize before calling.
    /// </summary>
    [DllImport(COMCTL32, EntryPoint = "DllGetVersion", CharSet = CharSet.Unicode, SetLastError = false, ExactSpelling = true)]
    private static extern int DllGetVersion(ref DLLVERSIONINFO s);

    [StructLayout(LayoutKind.Sequential)]
    private struct DLLVERSIONINFO
    {
        public int cbSize;
        public int dwMajorVersion;
        public int dwMinorVersion;
        public int dwBuildNumber;
        public int dwPlatformID;
    }

    private static readonly int CP_DROPDOWNBUTTON = 1;
    private static readonly int CBXS_NORMAL = 1;
    private static readonly int TMT_BORDERCOLOR = 3801;
    [DllImport("uxtheme.dll", EntryPoint = "OpenThemeData", CharSet = CharSet.Unicode)]
    private static extern IntPtr OpenThemeData(IntPtr hwnd, String classes);

    [DllImport("uxtheme.dll", PreserveSig = false, EntryPoint = "CloseThemeData", CharSet = CharSet.Unicode, SetLastError = false, ExactSpelling = true)]
    private static extern int CloseThemeData(IntPtr hwnd);

    [DllImport("uxTheme.dll", CharSet = CharSet.Unicode, SetLastError = false, ExactSpelling = true, PreserveSig = false)]
    private static extern void GetThemeColor(IntPtr hTheme, int partID, int stateID, int propID, out int color);

    /// <summary>
    /// Needs Windows NT 5.1 or later, or any major version above 5, and a Comctl32 major version of
    /// at least 5. Any exception counts as not themed.
    /// </summary>
    private static bool IsAppThemed
    {
        get
        {
            try
            {
                var osInfo = Environment.OSVersion;
                if ((osInfo.Platform == PlatformID.Win32NT && osInfo.Version.Major == 5 && osInfo.Version.Minor >= 1) ||
                    (osInfo.Version.Major > 5))
                {
                    DLLVERSIONINFO info = new DLLVERSIONINFO();
                    // cbSize must equal the struct size, five ints or 20 bytes, for the call to
                    // fill in the version.
                    info.cbSize = Marshal.SizeOf(typeof(DLLVERSIONINFO));
                    if (DllGetVersion(ref info) == 0)
                    {
                        return info.dwMajorVersion >= 5;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }

    private static Color activeBorderColor = Color.Empty;
    /// <summary>
    /// Color.Empty marks "not computed yet", so the theme lookup repeats until it yields a color.
    /// </summary>
    public static Color ActiveBorderColor
    {
        get
        {
            if (activeBorderColor.IsEmpty)
            {
                if (IsAppThemed)
                {
                    // A temporary ComboBox supplies a window handle for OpenThemeData and is
                    // disposed in finally.
                    ComboBox cb = new ComboBox();
                    try
                    {
                        IntPtr hTheme = OpenThemeData(cb.Handle, "Combobox");
                        int color;
                        // PreserveSig = false turns a failing HRESULT into an exception, which is
                        // caught below and leaves the color empty.
                        GetThemeColor(hTheme, CP_DROPDOWNBUTTON, CBXS_NORMAL, TMT_BORDERCOLOR, out color);
                        activeBorderColor = ColorTranslator.FromWin32(color);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        cb.Dispose();
                    }
                }

                // Used when the theme is off or the theme query failed.
                if (activeBorderColor.IsEmpty)
                {
                    activeBorderColor = Color.FromKnownColor(KnownColor.ActiveBorder);
                }
            }
            return activeBorderColor;
        }
    }
}
