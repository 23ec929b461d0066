/*
 * Adapts an IFontResolver to the drawing layer's font interfaces. A FontInfo is reduced to a
 * family, a bold flag and an italic flag before lookup. The fallback scope and the EUDC setting
 * come from the resolver when it also implements IFontScope; otherwise they are Considerable and
 * true.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design
{
    internal sealed class CustomFontsFactory : IFontsFactory, IFontScope, IGlobalFontsProvider
    {
        public CustomFontsFactory(IFontResolver fontResolver) => _fontResolver = fontResolver;

        /// <summary>
        /// Any weight at or above SemiBold counts as bold, and every lighter weight is looked up as
        /// regular.
        /// </summary>
        FontCollection IFontsFactory.GetFonts(Drawing.FontInfo fontInfo) =>
            _fontResolver.GetFonts(fontInfo.Family, fontInfo.Weight >= Drawing.FontWeight.SemiBold, fontInfo.Style == Drawing.FontStyle.Italic);

        FontFallbackScope IFontScope.FontFallbackScope => (_fontResolver as IFontScope)?.FontFallbackScope ?? FontFallbackScope.Considerable;

        bool IFontScope.WithEudc => (_fontResolver as IFontScope)?.WithEudc ?? true;

        /// <summary>
        /// Global fonts come from GlobalFonts.Fonts, not from the resolver. The result is null when
        /// that object is not an IGlobalFontsProvider.
        /// </summary>
        FontCollection IGlobalFontsProvider.GetFonts() => (GlobalFonts.Fonts as IGlobalFontsProvider)?.GetFonts();

        private readonly IFontResolver _fontResolver;
    }
}
