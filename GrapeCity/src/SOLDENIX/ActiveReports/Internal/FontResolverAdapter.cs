/*
 * Lets an IFontResolver serve as the drawing layer's font factory, font scope and global fonts
 * provider. Font lookups are passed to the resolver. Scope settings come from the resolver when it
 * also implements IFontScope, and otherwise use fixed defaults. Global fonts always come from
 * GlobalFonts.
 */
using GrapeCity.ActiveReports.Drawing;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
using IGlobalFontsProvider = GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider;
using IFontsFactory = GrapeCity.ActiveReports.Drawing.Core.IFontsFactory;
using IFontScope = GrapeCity.ActiveReports.Drawing.Core.IFontScope;
using FontCollection = GrapeCity.Documents.Text.FontCollection;
using FontFallbackScope = GrapeCity.Documents.Text.FontFallbackScope;
using IFontResolver = GrapeCity.ActiveReports.IFontResolver;
using GlobalFonts = GrapeCity.ActiveReports.GlobalFonts;

namespace GrapeCity.ActiveReports.Internal
{
	internal sealed class FontResolverAdapter : IFontsFactory, IFontScope, IGlobalFontsProvider
	{
		private readonly IFontResolver _fontResolver;

		public FontResolverAdapter(IFontResolver fontResolver)
		{
			_fontResolver = fontResolver;
		}

		FontCollection IFontsFactory.GetFonts(FontInfo fontInfo)
		{
			// A weight of 600 or more counts as bold, so 700 is bold and 500 is not; any style
			// other than Italic passes false.
			return _fontResolver.GetFonts(fontInfo.Family, (short)fontInfo.Weight >= 600, fontInfo.Style == FontStyle.Italic);
		}

		FontFallbackScope IFontScope.FontFallbackScope => (_fontResolver as IFontScope)?.FontFallbackScope ?? FontFallbackScope.OnlyLoadedFallback;

		bool IFontScope.WithEudc => (_fontResolver as IFontScope)?.WithEudc ?? true;
		/// <summary>
		/// Skips the resolver and returns null when GlobalFonts.Fonts is not an
		/// IGlobalFontsProvider.
		/// </summary>
		FontCollection IGlobalFontsProvider.GetFonts() => (GlobalFonts.Fonts as IGlobalFontsProvider)?.GetFonts();
	}
}
