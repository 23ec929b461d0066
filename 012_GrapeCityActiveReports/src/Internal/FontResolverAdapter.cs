/*
 * Lets code that expects the drawing core's font factory, font scope and global fonts provider use
 * an IFontResolver. Font requests become resolver calls with bold and italic flags. The scope
 * settings are forwarded when the resolver also implements IFontScope, and otherwise fall back to
 * defaults.
 */
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class FontResolverAdapter :
		GrapeCity.ActiveReports.Drawing.Core.IFontsFactory,
		GrapeCity.ActiveReports.Drawing.Core.IFontScope,
		GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider
	{
		private readonly IFontResolver _fontResolver;

		public FontResolverAdapter(IFontResolver fontResolver)
		{
			_fontResolver = fontResolver;
		}

		Documents.Text.FontCollection GrapeCity.ActiveReports.Drawing.Core.IFontsFactory.GetFonts(
			GrapeCity.ActiveReports.Drawing.FontInfo fontInfo)
		{
			// For example, SemiBold or heavier counts as bold; only Italic counts as italic, so
			// other styles are requested as upright.
			return _fontResolver.GetFonts(fontInfo.Family, fontInfo.Weight >= FontWeight.SemiBold, fontInfo.Style == FontStyle.Italic);
		}

		Documents.Text.FontFallbackScope GrapeCity.ActiveReports.Drawing.Core.IFontScope.FontFallbackScope =>
			(_fontResolver as GrapeCity.ActiveReports.Drawing.Core.IFontScope)?.FontFallbackScope ?? Documents.Text.FontFallbackScope.CurrentDocument;

		bool GrapeCity.ActiveReports.Drawing.Core.IFontScope.WithEudc =>
	        (_fontResolver as GrapeCity.ActiveReports.Drawing.Core.IFontScope)?.WithEudc ?? true;
		
		Documents.Text.FontCollection GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider.GetFonts()
		{
			// Returns null when GlobalFonts.Fonts is not a global fonts provider.
			return (GlobalFonts.Fonts as GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider)?.GetFonts();
		}
	}
}
