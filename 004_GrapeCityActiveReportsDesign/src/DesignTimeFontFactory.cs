/*
 * Serves design-time font lookups by passing every call on to GlobalFonts.Fonts. The scope
 * settings fall back to CurrentAndScopes with EUDC on when that object lacks IFontScope, and the
 * global collection is null when it lacks IGlobalFontsProvider.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design
{
	internal sealed class DesignTimeFontFactory
	{
		internal static IFontsFactory Instance
		{
			get => new DesignFontsFactory();
		}

		private class DesignFontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
		{
			FontCollection IFontsFactory.GetFonts(ActiveReports.Drawing.FontInfo fontInfo) => GlobalFonts.Fonts.GetFonts(fontInfo);
			FontFallbackScope IFontScope.FontFallbackScope => GlobalFonts.Fonts is IFontScope fs ? fs.FontFallbackScope : FontFallbackScope.CurrentAndScopes;
			bool IFontScope.WithEudc => GlobalFonts.Fonts is IFontScope fs ? fs.WithEudc : true;
			FontCollection IGlobalFontsProvider.GetFonts() => (GlobalFonts.Fonts as IGlobalFontsProvider)?.GetFonts();
		}
	}
}
