/*
 * Converts fonts both ways between System.Drawing and the document's drawing types by copying
 * name, size, style, unit, character set and vertical flag, and maps dash styles by their numeric
 * value.
 */
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class DrawingConversionExtensions
    {
        public static System.Drawing.Font ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Font font)
        {
            return new System.Drawing.Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        public static GrapeCity.ActiveReports.Document.Drawing.Font ToSection(this System.Drawing.Font font)
        {
            return new GrapeCity.ActiveReports.Document.Drawing.Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        public static System.Drawing.Drawing2D.DashStyle ToGdi(this GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle dashStyle)
        {
            // The plain cast keeps the number, so each document dash style must share its value
            // with the GDI member of the same meaning.
            return (System.Drawing.Drawing2D.DashStyle)dashStyle;
        }
    }
}
