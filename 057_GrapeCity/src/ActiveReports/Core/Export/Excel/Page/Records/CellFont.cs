/*
 * Value type that describes a cell's font: family, size, four text decorations, bold and color.
 * Default gives a 10-point black Arial with no decoration. GetHashCode and Equals compare every
 * field by value, with the color compared through its ARGB integer.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    internal struct CellFont
    {
        public readonly string FontFamily;
        public readonly float FontSize;
        public readonly bool Bold;
        public readonly bool Italic;
        public readonly bool Underline;
        public readonly bool DoubleUnderline;
        public readonly bool Strikethrough;
        public readonly Color Color;

        public CellFont(string fontFamily, float fontSize, bool bold, bool italic,
          bool underline, bool doubleUnderline, bool strikethrough, Color color)
        {
            FontFamily = fontFamily;
            FontSize = fontSize;
            Bold = bold;
            Italic = italic;
            Underline = underline;
            DoubleUnderline = doubleUnderline;
            Strikethrough = strikethrough;
            Color = color;
        }

        public static CellFont Default
        {
            get
            {
                // A new value is built on each access.
                return new CellFont("Arial", 10f, bold: false, italic: false,
                  underline: false, doubleUnderline: false, strikethrough: false, color: Color.Black);
            }
        }

        public override int GetHashCode()
        {
            // Each flag contributes 1 when true or 2 when false, shifted into its own 4-bit slot,
            // so false still changes the hash. For example, Bold gives 16 when true and 32 when
            // false. A null family hashes like an empty one.
            return (FontFamily ?? string.Empty).GetHashCode() ^ FontSize.GetHashCode() ^ ((Bold ? 1 : 2) << 4) ^ ((Italic ? 1 : 2) << 8) ^ ((Underline ? 1 : 2) << 12) ^ ((Strikethrough ? 1 : 2) << 16) ^ ((DoubleUnderline ? 1 : 2) << 20) ^ Color.ToArgb();
        }

        public override bool Equals(object obj)
        {
            // The cast means obj must be a CellFont.
            var other = ((CellFont)obj);
            // The family name is compared with case-sensitive string equality. Colors are compared
            // by ARGB, so a named color equals an unnamed color with the same ARGB value.
            if ((other.FontFamily == FontFamily) &&
                (other.FontSize == FontSize) &&
                (other.Bold == Bold) &&
                (other.Italic == Italic) &&
                (other.Underline == Underline) &&
                (other.DoubleUnderline == DoubleUnderline) &&
                (other.Strikethrough == Strikethrough) &&
                (other.Color.ToArgb() == Color.ToArgb()))
            {
                return true;
            }
            return false;
        }
    }
}
