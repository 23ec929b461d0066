using System;
using System.Windows;
using System.Runtime.InteropServices;


namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    /// <summary>
    /// Each DC from CreateCompatibleDC is freed with DeleteDC. Each bitmap from
    /// CreateCompatibleBitmap is freed with DeleteObject once it is no longer selected into a DC.
    /// </summary>
    internal static class NativeGdi
    {
        [DllImport("gdi32")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
    
        [DllImport("gdi32")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("user32")]
        public static extern IntPtr GetWindowDC(IntPtr hwnd);

        /// <summary>
        /// Returns the object that was selected before. Select it back before deleting the new one.
        /// </summary>
        [DllImport("gdi32")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

        [DllImport("gdi32")]
        public static extern int DeleteDC(IntPtr hdc);

        [DllImport("gdi32")]
        public static extern IntPtr DeleteObject(IntPtr hObject);
    }
}
