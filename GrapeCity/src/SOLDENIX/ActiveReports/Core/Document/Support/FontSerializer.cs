/*
 * Writes a font as its name, its size and its style as an integer, and reads the same three values
 * back in that order to build a new Font.
 */
using System.IO;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
    internal static class FontSerializer
    {
        internal static void WriteFont(Font font, BinaryWriter writer)
        {
            // Write font object http://msdn2.microsoft.com/en-us/library/y28353b6.aspx
            writer.Write(string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName);
            // The stored name is OriginalFontName when that is not empty, otherwise Name, and
            // ReadFont builds the font from whichever name was stored.
            writer.Write(font.Size);
            writer.Write((int)font.Style);
        }

        internal static Font ReadFont(BinaryReader reader)
        {
            var fontName = reader.ReadString();
            var size = reader.ReadSingle();
            var style = (FontStyle)reader.ReadInt32();
            return new Font(fontName, size, style);
        }
    }
}
