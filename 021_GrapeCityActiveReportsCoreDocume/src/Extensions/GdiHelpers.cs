/*
 * Windows GDI helpers for rendering. They detect printer output by asking the native device for
 * its technology, read and cache the user's font smoothing setting from the registry, map border
 * and pen styles to GDI+ dash styles, and hand a render state's colors to text. The printer check
 * and the registry read turn failures into fallback results instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Text;
using GrapeCity.ActiveReports.Document.Section;
using DashStyle = System.Drawing.Drawing2D.DashStyle;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Extensions
{
    internal static class GdiHelpers
    {
        #region Technologies

        #region Native Constants
        /// <summary>
        /// Index for GetDeviceCaps that returns the device technology code, which is compared
        /// against the DT_ values below.
        /// </summary>
        private const int TECHNOLOGY = 2;

        private const int DT_RASDISPLAY = 1;
        private const int DT_RASPRINTER = 2;
        private const int DT_RASCAMERA = 3;
        private const int DT_CHARSTREAM = 4;
        private const int DT_METAFILE = 5;
        private const int DT_DISPFILE = 6;
        #endregion

        /// <summary>
        /// Cached setting that stays null until a read finds a value, so a missing registry value
        /// is looked up again on every call.
        /// </summary>
        private static string _fontSmoothing;

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        static extern int GetDeviceCaps(IntPtr hdcDC,
            int nIndex);

        internal static bool IsPrinterGraphics(this Graphics g)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return false;
            try
            {
                return g.IsPrinterGraphicsCore();
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Kept as a separate, non-inlined method so that the native call runs in its own frame
        /// inside the caller's try block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsPrinterGraphicsCore(this Graphics g)
        {
            // The handle must be released before the Graphics is used again; raster printers and
            // character-stream devices both count as printers.
            var hdc = g.GetHdc();
            var result = GetDeviceCaps(hdc, TECHNOLOGY);
            g.ReleaseHdc(hdc);
            return result == DT_RASPRINTER || result == DT_CHARSTREAM;
        }
        #endregion

        #region FontSmoothing
        internal static string GetFontSmoothing()
        {
            if (_fontSmoothing == null)
            {
                try
                {
                    var regValue = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop")
                        .GetValue("FontSmoothing");
                    if (regValue != null)
                        _fontSmoothing = regValue.ToString();
                }
                catch
                {
                    // Any failed read caches "0", including a missing Desktop key, where
                    // OpenSubKey returns null and GetValue then throws.
                    _fontSmoothing = "0";
                }
            }

            return _fontSmoothing;
        }

        #endregion

        public static DashStyle ToDashStyle(this InputBorderStyle inputBorderStyle)
        {
            switch (inputBorderStyle)
            {
                case InputBorderStyle.Solid: return DashStyle.Solid;
                case InputBorderStyle.Dashed: return DashStyle.Dash;
                
                // Every other border style falls back to a solid line.
                default: return DashStyle.Solid;
            }
        }

        internal static DashStyle ToPenDashStyle(this PenStyles penStyle)
        {
            switch (penStyle)
            {
                case PenStyles.Solid:
                // Character pens draw as solid lines, and so do unknown values through the default
                // branch.
                case PenStyles.Character:
                    return DashStyle.Solid;
                case PenStyles.Dotted:
                    return DashStyle.Dot;
                case PenStyles.Dashed:
                    return DashStyle.Dash;
                case PenStyles.DotDash:
                    return DashStyle.DashDot;
                case PenStyles.DotDotDash:
                    return DashStyle.DashDotDot;
                default:
                    return DashStyle.Solid;
            }
        }
        
        /// <summary>
        /// Passes the state's background color first and its foreground color second to the text's
        /// selection colors.
        /// </summary>
        internal static void ApplySelectionColors(this RenderState state, CanvasItem item, RText text)
        {
            Color foreColor = state.ForeColor;
            Color backColor = state.BackColor;

            text.SetSelectionColors(backColor, foreColor);
        }
    }
}
