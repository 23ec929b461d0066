// Stand-in for GrapeCity.Documents.Text.Font (the maker's document library is not served): a font face read
// from a font file; names, style and metrics come from SixLabors.Fonts.
using System;
using System.IO;
using SF = SixLabors.Fonts;

namespace GrapeCity.Documents.Text
{
    public sealed class Font
    {
        private SF.Font _sfFont;

        private Font(string path, SF.FontDescription description)
        {
            FilePath = path;
            FontFamilyName = description.FontFamilyInvariantCulture;
            FullFontName = description.FontNameInvariantCulture;
            FontBold = (description.Style & SF.FontStyle.Bold) != 0;
            FontItalic = (description.Style & SF.FontStyle.Italic) != 0;
        }

        public string FilePath { get; }
        public string FontFamilyName { get; }
        public string FullFontName { get; }
        public bool FontBold { get; }
        public bool FontItalic { get; }

        internal SF.Font SixLaborsFont(float size)
        {
            if (_sfFont == null)
            {
                var collection = new SF.FontCollection();
                _sfFont = collection.Add(FilePath).CreateFont(12, FontBold ? (FontItalic ? SF.FontStyle.BoldItalic : SF.FontStyle.Bold) : (FontItalic ? SF.FontStyle.Italic : SF.FontStyle.Regular));
            }
            return size == 12 ? _sfFont : new SF.Font(_sfFont, size);
        }

        public int UnitsPerEm => SixLaborsFont(12).FontMetrics.UnitsPerEm;
        public float AvgCharWidth => SixLaborsFont(12).FontMetrics.HorizontalMetrics.AdvanceWidthMax / 2f;
        public float Ascent => SixLaborsFont(12).FontMetrics.HorizontalMetrics.Ascender;
        public float Descent => -SixLaborsFont(12).FontMetrics.HorizontalMetrics.Descender;
        public float LineGap => SixLaborsFont(12).FontMetrics.HorizontalMetrics.LineGap;
        public float HorizontalLineSpacing => Ascent + Descent + LineGap;

        public static Font FromFile(string path)
        {
            var description = SF.FontDescription.LoadDescription(path);
            return new Font(path, description);
        }

        public override string ToString() => FullFontName;
    }
}
