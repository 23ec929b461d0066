using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal static class ConversionTools
    {
        /// <summary>
        /// Converts font from section to its System (gdi) representation
        /// </summary>
        public static Font ToGdi(this Document.Drawing.Font font)
        {
            // Each call creates a new Font that the caller owns.
            return new Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        /// <summary>
        /// Converts font from its System (gdi) representation to section format
        /// </summary>
        public static Document.Drawing.Font ToSection(this Font font)
        {
            // Copies the same fields as ToGdi, so a round trip keeps name, size, style, unit,
            // charset and vertical flag.
            return new Document.Drawing.Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }
    }
}
