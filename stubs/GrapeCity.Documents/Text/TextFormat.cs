// Stand-in for GrapeCity.Documents.Text.TextFormat (the maker's document library is not served): the character
// format of a run of text in a TextLayout.
using System.Drawing;

namespace GrapeCity.Documents.Text
{
    public class TextFormat
    {
        public TextFormat() { }

        public TextFormat(TextFormat other)
        {
            if (other != null)
                other.CopyTo(this);
        }

        private void CopyTo(TextFormat t)
        {
            t.Font = Font; t.FontName = FontName; t.FontSize = FontSize; t.FontSizeInGraphicUnits = FontSizeInGraphicUnits;
            t.FontBold = FontBold; t.FontItalic = FontItalic; t.ForeColor = ForeColor; t.LineGap = LineGap;
            t.TextDecorations = TextDecorations; t.AllowFallbackToEudcFonts = AllowFallbackToEudcFonts;
            t.GlyphAdvanceFactor = GlyphAdvanceFactor; t.UprightInVerticalText = UprightInVerticalText;
            t.GlyphWidths = GlyphWidths; t.TextRunAsCluster = TextRunAsCluster; t.TreatHyphenMinusAsHyphen = TreatHyphenMinusAsHyphen;
        }

        public Font Font { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; } = 12;
        public bool FontSizeInGraphicUnits { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
        public float LineGap { get; set; }
        public TextDecorations TextDecorations { get; set; }
        public bool Underline { get => (TextDecorations & TextDecorations.Underline) != 0; set => Set(TextDecorations.Underline, value); }
        public bool Strikethrough { get => (TextDecorations & TextDecorations.Strikethrough) != 0; set => Set(TextDecorations.Strikethrough, value); }
        public bool DoubleUnderline { get => (TextDecorations & TextDecorations.DoubleUnderline) != 0; set => Set(TextDecorations.DoubleUnderline, value); }
        public bool AllowFallbackToEudcFonts { get; set; } = true;
        public float GlyphAdvanceFactor { get; set; } = 1;
        public bool UprightInVerticalText { get; set; }
        public GlyphWidths GlyphWidths { get; set; }
        public bool TextRunAsCluster { get; set; }
        public bool TreatHyphenMinusAsHyphen { get; set; }

        private void Set(TextDecorations d, bool on) => TextDecorations = on ? TextDecorations | d : TextDecorations & ~d;
    }
}
