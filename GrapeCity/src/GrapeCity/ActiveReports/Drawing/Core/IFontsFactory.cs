using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Drawing.Core
{
	/// <summary>
	/// Gives the fonts that draw and measure text of a given font: the matching face first, then its fallbacks.
	/// </summary>
	public interface IFontsFactory
	{
		FontCollection GetFonts(FontInfo fontInfo);
	}

	/// <summary>
	/// How far the text layout looks for a glyph that the fonts of the factory lack, and whether EUDC fonts count.
	/// </summary>
	public interface IFontScope
	{
		FontFallbackScope FontFallbackScope { get; }

		bool WithEudc { get; }
	}

	/// <summary>
	/// Gives the one collection of all fonts the factory knows.
	/// </summary>
	public interface IGlobalFontsProvider
	{
		FontCollection GetFonts();
	}
}
