/*
 * Maps a report font family name to the name an exporter should write. The work is delegated to an
 * inner IFontNameResolver that the constructor picks once. On Windows in Latest compatibility
 * mode, that resolver comes from the platform text metrics factory. Otherwise a
 * TextMetricsProvider wraps either the global font collection or the caller's IFontResolver
 * through an adapter. GetFontFamily returns the input name unchanged whenever no inner resolver
 * exists or it yields nothing usable.
 */
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export
{
    /// <summary>Font name resolver that uses the given IFontResolver implementation.</summary>
    public class FontNameResolver : IFontNameResolver
    {
        /// <summary>
        /// Stays null when the Windows metrics factory is absent or its provider is not an
        /// IFontNameResolver. GetFontFamily then passes names through unchanged.
        /// </summary>
        IFontNameResolver fontNameResolver;

        /// <summary>Initializes an instance of the FontNameResolver class.</summary>
        [System.CLSCompliant(false)]
        public FontNameResolver(IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            Initialize(fontResolver, compatibilityMode);
        }

        private void Initialize(IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            if (GrapeCity.ActiveReports.Internal.PlatformInfo.IsWindows && compatibilityMode == CompatibilityModes.Latest)
            {
                // The null-conditional call and the as-cast leave the field null rather than
                // throwing. The return skips the code below, so fontResolver is ignored on this
                // path.
                this.fontNameResolver = WinCoreTools.GetRTextMetricsFactory()?.CreateMetricsProvider() as IFontNameResolver;
                return;
            }

            GrapeCity.ActiveReports.Drawing.Core.IFontsFactory textDrawingDsFactory;
            // A null fontResolver falls back to the process-wide GlobalFonts collection.
            if (fontResolver == null)
                textDrawingDsFactory = GlobalFonts.Fonts;
            else
                textDrawingDsFactory = new FontResolverAdapter(fontResolver);

            this.fontNameResolver = new TextMetricsProvider(textDrawingDsFactory, default);
        }

        /// <summary>Gets exported document font family name.</summary>
        public string GetFontFamily(string fontFamily)
        {
            if (fontNameResolver == null)
                return fontFamily;

            var exportedFontFamily = fontNameResolver.ResolveFontName(fontFamily);
            // Null, empty and whitespace results all count as unresolved. For example, a result of
            // " " for "Arial" returns "Arial".
            if (string.IsNullOrWhiteSpace(exportedFontFamily))
                return fontFamily;
            else
                return exportedFontFamily;
        }
    }
}
