/*
 * Supplies an IFontsFactory that passes every font request on to the shared GlobalFonts.Fonts
 * collection, read anew on each call. When that collection lacks IFontScope or
 * IGlobalFontsProvider, the wrapper answers with the runtime fallback scope, EUDC turned on, and a
 * null collection.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class FontsFactoryProvider
	{
		internal static IFontsFactory Instance => new GlobalFontsFactory();

		private sealed class GlobalFontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
		{
			FontCollection IFontsFactory.GetFonts(FontInfo info) => GlobalFonts.Fonts.GetFonts(info);

			FontFallbackScope IFontScope.FontFallbackScope => !(GlobalFonts.Fonts is IFontScope fonts) ? FontFallbackScope.Runtime : fonts.FontFallbackScope;

			bool IFontScope.WithEudc => !(GlobalFonts.Fonts is IFontScope fonts) || fonts.WithEudc;

			FontCollection IGlobalFontsProvider.GetFonts() => !(GlobalFonts.Fonts is IGlobalFontsProvider fonts) ? null : fonts.GetFonts();
		}
	}
}
