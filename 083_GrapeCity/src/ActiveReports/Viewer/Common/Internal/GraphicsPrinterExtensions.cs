/*
 * Tells whether a GDI+ Graphics draws to a printer by asking gdi32 GetDeviceCaps for the device
 * technology of its HDC.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal static class GraphicsPrinterExtensions
  {
    private const int TECHNOLOGY = 2;
    private const int DT_RASDISPLAY = 1;
    private const int DT_RASPRINTER = 2;
    private const int DT_RASCAMERA = 3;
    private const int DT_CHARSTREAM = 4;
    private const int DT_METAFILE = 5;
    private const int DT_DISPFILE = 6;

    [DllImport("gdi32.dll")]
    private static extern int GetDeviceCaps(nint hdc, int nIndex);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool IsPrinter(this Graphics graphics)
    {
      try
      {
        nint hdc = graphics.GetHdc();
        int deviceCaps = GraphicsPrinterExtensions.GetDeviceCaps(hdc, 2);
        graphics.ReleaseHdc(hdc);
        // Index 2 is TECHNOLOGY, and raster printers (2) and character stream devices (4) count as
        // printers. Any exception on the way makes the method report false.
        return deviceCaps == 2 || deviceCaps == 4;
      }
      catch (Exception ex)
      {
        return false;
      }
    }
  }
}
