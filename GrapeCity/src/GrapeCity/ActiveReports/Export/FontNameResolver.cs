using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export
{
    /// <summary>
    /// Resolves font names for those fonts, for which the name specified in a document cannot be used to load a font.
    /// </summary>
    public class FontNameResolver : IFontNameResolver
    {
        private IFontNameResolver fontNameResolver;

        /// <summary>
        /// Creates an instance of the <see cref="FontNameResolver"/> class.
        /// </summary>
        /// <param name="fontResolver">The resolver used by the export to resolve fonts in the document</param>
        public FontNameResolver(IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            Initialize(fontResolver, compatibilityMode);
        }

        private void Initialize(IFontResolver fontResolver, CompatibilityModes compatibilityMode)
        {
            // GDI compatibility on Windows uses the native text metrics provider; every other case
            // uses the managed provider.
            if (GrapeCity.ActiveReports.Internal.ReportUtilities.IsWindows && compatibilityMode == CompatibilityModes.GDI)
            {
                // If no metrics factory is available or its provider lacks name resolution, the
                // field stays null and names pass through unchanged.
                fontNameResolver = WinCoreTools.GetRTextMetricsFactory()?.CreateMetricsProvider() as IFontNameResolver;
            }
            else
            {
                // Without a resolver the global font collection is searched; otherwise the
                // resolver is wrapped so it can act as a fonts factory.
                IFontsFactory fonts = fontResolver == null ? GlobalFonts.Fonts : (IFontsFactory)new GrapeCity.ActiveReports.Internal.FontResolverAdapter(fontResolver);
                fontNameResolver = new Drawing.Core.TextMetricsProvider(fonts, new Drawing.Core.TextMetricsProvider.TextSettings());
            }
        }

        /// <summary>
        /// Resolves font names for those fonts, for which the name specified in a document cannot be used to load a font.
        /// </summary>
        /// <param name="fontFamily">A font name to resolve.</param>
        /// <returns><see langword="null"/>, if no replacement available for the specified name. A replacement font name, otherwise.</returns>
        public string GetFontFamily(string fontFamily)
        {
            if (fontNameResolver == null)
                return fontFamily;
            // A null, empty or whitespace result counts as no replacement, so the original name is
            // returned and this method never yields null for a non-null input.
            var resolvedName = fontNameResolver.ResolveFontName(fontFamily);
            return string.IsNullOrWhiteSpace(resolvedName) ? fontFamily : resolvedName;
        }
    }
}
