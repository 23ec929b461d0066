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

        private readonly System.Collections.Generic.List<(Font Font, float? Scale)> _linkedFonts = new System.Collections.Generic.List<(Font, float?)>();
        private readonly System.Collections.Generic.List<Font> _eudcFonts = new System.Collections.Generic.List<Font>();

        public string FilePath { get; }
        public string FontPath => FilePath;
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

        /// <summary>Whether the font has a glyph of its own for the code point.</summary>
        public bool HasGlyph(int codePoint)
        {
            var font = SixLaborsFont(12);
            return font.TryGetGlyphs(new SixLabors.Fonts.Unicode.CodePoint(codePoint), out var glyphs)
                && glyphs.Count > 0 && glyphs[0].GlyphMetrics.GlyphId != 0;
        }

        public int UnitsPerEm => SixLaborsFont(12).FontMetrics.UnitsPerEm;
        /// <summary>The mean advance of the lowercase letters and the space, in font units.</summary>
        public float AvgCharWidth
        {
            get
            {
                var font = SixLaborsFont(UnitsPerEm);
                const string sample = "abcdefghijklmnopqrstuvwxyz ";
                float sum = 0;
                foreach (var c in sample)
                    sum += SF.TextMeasurer.MeasureAdvance(c.ToString(), new SF.TextOptions(font) { Dpi = 72 }).Width;
                return sum / sample.Length;
            }
        }
        public float Ascent => SixLaborsFont(12).FontMetrics.HorizontalMetrics.Ascender;
        public float Descent => -SixLaborsFont(12).FontMetrics.HorizontalMetrics.Descender;
        public float LineGap => SixLaborsFont(12).FontMetrics.HorizontalMetrics.LineGap;
        public float HorizontalLineSpacing => Ascent + Descent + LineGap;
        /// <summary>Ascent plus descent, in font units.</summary>
        public float HorizontalHeight => Ascent + Descent;
        /// <summary>The baseline's distance from the bottom of HorizontalHeight, in font units.</summary>
        public float MathBaseline => Descent;
        public float AscentPdf => Ascent;

        /// <summary>Fonts that give the glyphs this one lacks (the system font links), with their size scale.</summary>
        public void AddLinkedFont(Font font, float? scale = null) { if (font != null && font != this) _linkedFonts.Add((font, scale)); }
        public void ClearLinkedFonts() => _linkedFonts.Clear();
        public Font[] GetLinkedFonts() => _linkedFonts.ConvertAll(l => l.Font).ToArray();
        /// <summary>End-user-defined character fonts searched for private-use code points.</summary>
        public void AddEudcFont(Font font) { if (font != null) _eudcFonts.Add(font); }
        public Font[] GetEudcFonts() => _eudcFonts.ToArray();

        public static Font FromFile(string path) => FromFile(path, false);

        /// <summary>The first face of a font file; its glyph data is read when first measured.</summary>
        public static Font FromFile(string path, bool loadNow)
        {
            var description = SF.FontDescription.LoadDescription(path);
            var font = new Font(path, description);
            if (loadNow)
                font.SixLaborsFont(12);
            return font;
        }

        /// <summary>Adds the faces of a font file (one face for .ttf/.otf) to fonts; gives their number.</summary>
        public static int CollectionFromFile(string path, System.Collections.Generic.List<Font> fonts, bool loadNow)
        {
            var ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext != ".ttf" && ext != ".otf")
                return 0;
            fonts.Add(FromFile(path, loadNow));
            return 1;
        }

        public override string ToString() => FullFontName;
    }
}
