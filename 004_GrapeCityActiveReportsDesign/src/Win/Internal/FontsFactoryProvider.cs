/*
 * Gives the designer a font factory that forwards font lookups, the fallback scope, the EUDC
 * setting and the font list to the library's GlobalFonts.Fonts object. Each read of Instance
 * creates a new adapter that holds no state of its own.
 */
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class FontsFactoryProvider
    {
        internal static IFontsFactory Instance
        {
            get
            {
                return new GlobalFontsAdapter();
            }
        }

        #region Nested type: GlobalFontsAdapter
        private sealed class GlobalFontsAdapter : IFontsFactory, IFontScope, IGlobalFontsProvider
        {
            /// <summary>
            /// Fallback scope returned when GlobalFonts.Fonts does not implement IFontScope.
            /// </summary>
            private const FontFallbackScope DefaultFallbackScope = (FontFallbackScope)1;

            FontCollection IFontsFactory.GetFonts(GrapeCity.ActiveReports.Drawing.FontInfo fontInfo)
            {
                return GlobalFonts.Fonts.GetFonts(fontInfo);
            }

            FontFallbackScope IFontScope.FontFallbackScope
            {
                get
                {
                    return (GlobalFonts.Fonts as IFontScope)?.FontFallbackScope ?? DefaultFallbackScope;
                }
            }

            bool IFontScope.WithEudc
            {
                get
                {
                    // EUDC fonts count as included when the global font object gives no setting.
                    return (GlobalFonts.Fonts as IFontScope)?.WithEudc ?? true;
                }
            }

            FontCollection IGlobalFontsProvider.GetFonts()
            {
                // Returns null when the global font object does not implement
                // IGlobalFontsProvider.
                return (GlobalFonts.Fonts as IGlobalFontsProvider)?.GetFonts();
            }
        }
        #endregion
    }
}
