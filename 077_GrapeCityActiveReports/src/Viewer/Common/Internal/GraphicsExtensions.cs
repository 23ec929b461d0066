using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// GraphicsExtensions
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class GraphicsExtensions
    {
        /// <summary>
        /// Reads the device type from the HDC. Only raster printers and character-stream devices
        /// count as printers.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        const int TECHNOLOGY = 2;
        const int DT_RASDISPLAY = 1;
        const int DT_RASPRINTER = 2;
        const int DT_RASCAMERA = 3;
        const int DT_CHARSTREAM = 4;
        const int DT_METAFILE = 5;
        const int DT_DISPFILE = 6;

        /// <summary>
        /// Gets a value indicating whether the specified <see cref="System.Drawing.Graphics"/> corresponds to a printer device.
        /// </summary>
        /// <param name="graphics"></param>
        /// <returns>true, if the graphics corresponds to a printer device; otherwise false</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsPrinter(this System.Drawing.Graphics graphics)
        {
            try
            {
                var hdc = graphics.GetHdc();
                var technology = GetDeviceCaps(hdc, TECHNOLOGY);
                // The HDC must be released before the Graphics can be drawn on again. If
                // GetDeviceCaps throws, the catch below skips this release.
                graphics.ReleaseHdc(hdc);

                return technology == DT_RASPRINTER || technology == DT_CHARSTREAM;
            }
            catch (Exception)
            {
                // ignore
            }

            // Any failure while getting the HDC or querying it is treated as a non-printer device.
            return false;
        }
    }
}
