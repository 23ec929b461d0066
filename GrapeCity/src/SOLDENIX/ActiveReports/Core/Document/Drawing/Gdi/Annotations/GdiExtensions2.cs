/*
 * Extension helpers for GDI+ drawing: they ask Windows through GetDeviceCaps whether a Graphics
 * targets a raster-style device, read and cache the user's FontSmoothing registry setting, map
 * border and pen styles onto System.Drawing DashStyle values, and set selection colours for search
 * hits on rendered text. The only shared state is the cached font smoothing string.
 */
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Section;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
    internal static class GdiExtensions2
    {
        /// <summary>
        /// Index passed to GetDeviceCaps to ask for the device technology; the query below passes
        /// its value 2 directly.
        /// </summary>
        private const int TECHNOLOGY = 2;

        private const int DT_RASDISPLAY = 1;

        private const int DT_RASPRINTER = 2;

        private const int DT_RASCAMERA = 3;

        private const int DT_CHARSTREAM = 4;

        private const int DT_METAFILE = 5;

        private const int DT_DISPFILE = 6;

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        /// <summary>
        /// Returns false on any platform other than Windows NT and whenever the native query
        /// throws, so callers always get a plain answer without exceptions.
        /// </summary>
        internal static bool IsRasterDevice(this Graphics graphics)
        {
            if (!(Environment.OSVersion.Platform == PlatformID.Win32NT))
            {
                return false;
            }
            try
            {
                return IsRasterDeviceCore(graphics);
            }
            catch
            {
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsRasterDeviceCore(this Graphics graphics)
        {
            // GetHdc locks the Graphics until ReleaseHdc, so the release must follow the query
            // before anything else draws on it.
            IntPtr hdc = graphics.GetHdc();
            int technology = GetDeviceCaps(hdc, 2);
            graphics.ReleaseHdc(hdc);
            // True only for the values held by DT_RASPRINTER (2) and DT_CHARSTREAM (4); a display,
            // reporting 1, gives false.
            return technology == 2 || technology == 4;
        }

        /// <summary>
        /// Cached registry text; it stays null while the value is absent, so each call reads the
        /// registry again until a value is found.
        /// </summary>
        private static string _fontSmoothing;

        internal static string GetFontSmoothing()
        {
            if (_fontSmoothing == null)
            {
                try
                {
                    object value = Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop").GetValue("FontSmoothing");
                    if (value != null)
                    {
                        _fontSmoothing = value.ToString();
                    }
                }
                catch
                {
                    // Any failure, such as OpenSubKey returning null for a missing Control
                    // Panel\Desktop key, caches "0" for later calls.
                    _fontSmoothing = "0";
                }
            }
            return _fontSmoothing;
        }

        /// <summary>
        /// Only Dashed gives a dash; every other value falls back to Solid.
        /// </summary>
        public static DashStyle ToDashStyle(this InputBorderStyle inputBorderStyle)
        {
            switch (inputBorderStyle)
            {
                case InputBorderStyle.Solid:
                    return DashStyle.Solid;
                case InputBorderStyle.Dashed:
                    return DashStyle.Dash;
                default:
                    return DashStyle.Solid;
            }
        }

        internal static DashStyle ToPenDashStyle(this PenStyles penStyle)
        {
            switch (penStyle)
            {
                // Transparent also yields Solid, since a dash style carries no transparency.
                case PenStyles.Transparent:
                case PenStyles.Solid:
                    return DashStyle.Solid;
                case PenStyles.Dot:
                    return DashStyle.Dot;
                case PenStyles.Dash:
                    return DashStyle.Dash;
                case PenStyles.DashDot:
                    return DashStyle.DashDot;
                case PenStyles.DashDotDot:
                    return DashStyle.DashDotDot;
                default:
                    return DashStyle.Solid;
            }
        }

        internal static void ApplySearchResultColors(this RenderState renderState, CanvasItem canvasItem, RText text)
        {
            Color foreColor = renderState.ForeColor;
            Color backColor = renderState.BackColor;
            // Page preferences, when present, replace both render-state colours; without them the
            // current fore and back colours become the selection colours.
            UserPreferences preferences = canvasItem.Page.UserPreferences;
            if (preferences != null)
            {
                foreColor = preferences.SearchResultsForeColor;
                backColor = preferences.SearchResultsBackColor;
            }
            // Argument order is background first, then foreground.
            text.SetSelectionColors(backColor, foreColor);
        }
    }
}
