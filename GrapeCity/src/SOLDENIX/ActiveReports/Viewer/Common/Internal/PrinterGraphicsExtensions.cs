using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class PrinterGraphicsExtensions
    {
        const int TECHNOLOGY = 2;
        const int DT_RASDISPLAY = 1;
        const int DT_RASPRINTER = 2;
        const int DT_RASCAMERA = 3;
        const int DT_CHARSTREAM = 4;
        const int DT_METAFILE = 5;
        const int DT_DISPFILE = 6;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsPrinter(this Graphics graphics)
        {
            try
            {
                // The HDC must be released before the Graphics is used again (also when the device
                // type can't be read); the device type is read while it is held.
                var dc = graphics.GetHdc();
                int deviceType;
                try
                {
                    deviceType = GetDeviceCaps(dc, TECHNOLOGY);
                }
                finally
                {
                    graphics.ReleaseHdc(dc);
                }

                // Raster printers and character-stream devices are both treated as printers.
                return deviceType == DT_RASPRINTER || deviceType == DT_CHARSTREAM;
            }
            catch (Exception)
            { 
            }
            return false;
        }

    }
}
