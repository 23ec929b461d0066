/*
 * Converts the report library's font, dash style, dash cap and string format types into their
 * System.Drawing counterparts. The enum conversions are direct numeric casts, so they depend on
 * both enums using the same values.
 */
using System.Drawing;
using FontStyle = System.Drawing.FontStyle;
using DashStyle = GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle;
using DashCap = GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashCap;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
    internal static class GdiExtensions
    {
        /// <summary>
        /// Builds a new GDI+ Font from the name, size, style, unit, GDI charset and vertical flag;
        /// the caller owns and must dispose it.
        /// </summary>
        public static Font ToGdi( this GrapeCity.ActiveReports.Document.Drawing.Font font ) =>
            new Font( font.Name, font.Size, (FontStyle)font.Style, (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont );
        public static System.Drawing.Drawing2D.DashStyle ToGdi( this DashStyle dashStyle ) => (System.Drawing.Drawing2D.DashStyle)dashStyle;
        public static System.Drawing.Drawing2D.DashCap ToGdi( this DashCap dashCap ) => (System.Drawing.Drawing2D.DashCap)dashCap;
        /// <summary>
        /// Only Alignment and LineAlignment are copied; every other StringFormat setting keeps the
        /// GDI+ default.
        /// </summary>
        public static System.Drawing.StringFormat ToGdi(this GrapeCity.ActiveReports.Document.Drawing.StringFormat stringFormat) => 
            new System.Drawing.StringFormat() 
            {
                Alignment = (StringAlignment)stringFormat.Alignment,
                LineAlignment = (StringAlignment)stringFormat.LineAlignment
            };
    }
}
