/*
 * Adapts a document fonts factory to the font provider interface, turning each family-and-flags
 * request into a Font and returning the factory's collection and fallback scope.
 */
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc.Bitmaps
{
    internal sealed class FontProviderAdapter : IDocumentFontProvider
    {
        private readonly IDocumentFontsFactory _fonts;

        public FontProviderAdapter(IDocumentFontsFactory fonts)
        {
            _fonts = fonts;
        }

        public GrapeCity.Documents.Text.FontCollection GetFonts(string familyName, bool isBold, bool isItalic)
        {
            // Bold and italic together give Bold | Italic, one flag alone gives just that style,
            // and neither gives Regular.
            var fontStyle = 
                isBold || isBold || isItalic || isItalic ? 
                (isBold ? FontStyle.Bold : FontStyle.Regular) | 
                (isItalic ? FontStyle.Italic : FontStyle.Regular) :
                FontStyle.Regular;
            // The size is always 9; only family and style vary between requests.
            var font = new GrapeCity.ActiveReports.Document.Drawing.Font(familyName, 9, fontStyle);
            return _fonts.GetFonts(font);
        }

        public GrapeCity.Documents.Text.FontFallbackScope Scope => _fonts.Scope;
    }
}
