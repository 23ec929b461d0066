/*
 * Returns the font collection for a family name with bold and italic flags, and reports the font
 * fallback scope.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc.Bitmaps
{
    using GrapeCity.Documents.Text;

    internal interface IDocumentFontProvider
    {
        FontCollection GetFonts(string familyName, bool isBold, bool isItalic);

        FontFallbackScope Scope { get; }
    }
}
