/*
 * Native Desktop Window Manager calls and constants for window effects: extending the frame into
 * the client area, setting a window attribute such as the corner preference, and querying whether
 * composition is on. CheckAeroEnabled reports true only when the OS major version is 6 or higher
 * and DWM says composition is enabled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    static class WinUtils
    {
        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMargins);

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttribute(IntPtr hwndDestination, int dwAttribute, ref int dwData, int cbData);

        public enum DWMWINDOWATTRIBUTE
        {
            DWMWA_WINDOW_CORNER_PREFERENCE = 33
        }

        public enum DWM_WINDOW_CORNER_PREFERENCE
        {
            DWMWCP_DEFAULT = 0,
            DWMWCP_DONOTROUND = 1,
            DWMWCP_ROUND = 2,
            DWMWCP_ROUNDSMALL = 3,
        }

        /// <summary>
        /// Field order must match the native MARGINS layout: left, right, top, bottom.
        /// </summary>
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        public static extern int DwmIsCompositionEnabled(ref int pfEnabled);

        public const int CS_DROPSHADOW = 0x00020000;

        public const int WM_NCPAINT = 0x0085;

        public static bool CheckAeroEnabled()
        {
            // Windows versions before major version 6 have no dwmapi.dll, so the guard keeps the
            // native call from running there.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                int enabled = 0;
                // The returned HRESULT is ignored; if the call fails, enabled stays 0 and the
                // method returns false.
                DwmIsCompositionEnabled(ref enabled);
                return enabled == 1;
            }

            return false;
        }
    }
}
