/*
 * Fetches the Windows UAC shield stock icon through shell32 and converts it into a WPF
 * ImageSource, releasing the native icon handle afterwards; null comes back when the icon cannot
 * be obtained.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace GrapeCity.ActiveReports.SetupWizard.Tools
{
    internal static class NativeMethods
    {
        private const uint SHGSI_ICON = 0x000000100;

        private const uint SHGSI_SMALLICON = 0x000000001;

        private const uint SIID_SHIELD = 77;

        #region DLL Import
        /// <summary>
        /// Mirrors the native stock icon info structure; the sequential layout, Unicode char set
        /// and fixed 260-character path must match the native definition for the call to fill it
        /// correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct SHSTOCKICONINFO
        {
            public int cbSize;

            public IntPtr hIcon;

            public int iSysImageIndex;

            public int iIcon;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern void SHGetStockIconInfo(uint siid, uint uFlags, ref SHSTOCKICONINFO sii);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool DestroyIcon(IntPtr handle);
        #endregion

        public static ImageSource GetShieldImage()
        {
            // The shell stock icon call exists only from Windows major version 6 on, so older
            // systems get null.
            if (Environment.OSVersion.Version.Major < 6)
                return null;

            SHSTOCKICONINFO sii = new SHSTOCKICONINFO();
            // The native call requires cbSize to hold the structure's size before it runs.
            sii.cbSize = Marshal.SizeOf(sii);

            SHGetStockIconInfo(SIID_SHIELD, SHGSI_SMALLICON | SHGSI_ICON, ref sii);

            if (sii.hIcon == IntPtr.Zero)
                return null;

            ImageSource source = null;
            try
            {
                // The finally block releases the icon handle even if the conversion throws.
                source = Imaging.CreateBitmapSourceFromHIcon(sii.hIcon, Int32Rect.Empty, null);
            }
            finally
            {
                DestroyIcon(sii.hIcon);
            }

            return source;
        }
    }
}
