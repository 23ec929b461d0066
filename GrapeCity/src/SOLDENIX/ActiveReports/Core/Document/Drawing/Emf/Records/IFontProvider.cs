/*
 * Returns a FontCollection for a family name with bold and italic flags, and exposes a
 * FontFallbackScope.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	using GrapeCity.Documents.Text;

	internal interface IFontProvider
	{
		FontCollection GetFonts(string familyName, bool isBold, bool isItalic);
		FontFallbackScope Scope { get; }
	}
}
