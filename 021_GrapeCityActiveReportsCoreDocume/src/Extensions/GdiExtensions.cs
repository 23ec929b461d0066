/*
 * Converts the document layer's font, dash style, dash cap and string format values into their
 * System.Drawing counterparts so GDI+ can draw with them.
 */
using DashStyle = GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle;
using DashCap = GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashCap;
using GdiDashStyle = System.Drawing.Drawing2D.DashStyle;
using GdiDashCap = System.Drawing.Drawing2D.DashCap;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Extensions
{
    internal static class GdiExtensions
    {
        /// <summary>
        /// Builds a new GDI+ Font on every call, and System.Drawing fonts are disposable, so the
        /// caller owns the result.
        /// </summary>
        public static Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font) =>
            new Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);

        /// <summary>
        /// Casts by underlying numeric value, so each document enum member maps to the GDI+ member
        /// with the same number, not the same name.
        /// </summary>
        public static GdiDashStyle ToGdi(this DashStyle dashStyle) => (GdiDashStyle) dashStyle;
        public static GdiDashCap ToGdi(this DashCap dashCap) => (GdiDashCap) dashCap;

        /// <summary>
        /// Only the two alignments are copied, so trimming, flags and other settings keep the GDI+
        /// defaults.
        /// </summary>
        public static StringFormat ToGdi(this GrapeCity.ActiveReports.Document.Drawing.StringFormat stringFormat) =>
            new StringFormat
            {
                Alignment = stringFormat.Alignment,
                LineAlignment = stringFormat.LineAlignment
            };
    }
}
