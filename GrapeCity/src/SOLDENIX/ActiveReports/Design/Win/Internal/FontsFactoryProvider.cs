/*
 * Adapts the shared GlobalFonts.Fonts collection to the font-factory, font-scope and global-fonts
 * interfaces. Each member forwards to GlobalFonts.Fonts when it supports the matching interface,
 * and otherwise returns a fixed default.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class FontsFactoryProvider
    {
        /// <summary>
        /// Each read builds a new, stateless adapter, so every instance sees the same global
        /// collection.
        /// </summary>
        internal static IFontsFactory Instance => new GlobalFontsAdapter();
        private sealed class GlobalFontsAdapter : IFontsFactory, IFontScope, IGlobalFontsProvider
        {
            FontCollection IFontsFactory.GetFonts(FontInfo fontInfo)
            {
                return GlobalFonts.Fonts.GetFonts(fontInfo);
            }
            FontFallbackScope IFontScope.FontFallbackScope
            {
                get
                {
                    if (!(GlobalFonts.Fonts is IFontScope scope))
                    {
                        // Without IFontScope on the global collection, fallback is limited to the
                        // collection itself.
                        return FontFallbackScope.FontCollectionOnly;
                    }
                    return scope.FontFallbackScope;
                }
            }
            bool IFontScope.WithEudc
            {
                get
                {
                    if (!(GlobalFonts.Fonts is IFontScope scope))
                    {
                        return true;
                    }
                    return scope.WithEudc;
                }
            }
            FontCollection IGlobalFontsProvider.GetFonts()
            {
                // Yields null when the global collection does not implement IGlobalFontsProvider.
                return (GlobalFonts.Fonts as IGlobalFontsProvider)?.GetFonts();
            }
        }
    }
}
