/*
 * Converts fonts, font styles and dash styles between System.Drawing and the report's own drawing
 * types. The enum values, including the font's GraphicsUnit, are converted by numeric cast, so
 * each pair of enums must use the same numbers for these conversions to round-trip. Name, size,
 * GDI character set and vertical flag are passed through unchanged.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Export.Pdf.Win.Tools
{
    internal static class ConversionTools
    {
        public static Font ToGdi(this Document.Drawing.Font font)
        {
            return new Font(font.Name, font.Size, font.Style.ToGdi(), (GraphicsUnit)font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        public static Document.Drawing.Font ToSection(this Font font)
        {
            return new Document.Drawing.Font(font.Name, font.Size, font.Style.ToSection(), (Document.Drawing.GraphicsUnit)font.Unit,
                font.GdiCharSet, font.GdiVerticalFont);
        }

        public static Document.Drawing.FontStyle ToSection(this System.Drawing.FontStyle fontStyle)
        {
            return (Document.Drawing.FontStyle)fontStyle;
        }

        public static System.Drawing.FontStyle ToGdi(this Document.Drawing.FontStyle fontStyle)
        {
            return (System.Drawing.FontStyle)fontStyle;
        }

        public static System.Drawing.Drawing2D.DashStyle ToGdi(this Document.Drawing.Drawing2D.DashStyle dashStyle)
        {
            return (System.Drawing.Drawing2D.DashStyle)dashStyle;
        }
    }
}
