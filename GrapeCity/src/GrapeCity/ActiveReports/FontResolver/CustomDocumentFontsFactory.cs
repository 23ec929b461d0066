using System;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Drawing;
using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.FontResolver
{
    ///<summary>
    /// Defines custom provider for document fonts.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class CustomDocumentFontsFactory : IDocumentFontsFactory, IDocumentGlobalFontsProvider
    {
        /// <summary>
        /// Only one of the three sources is set per instance; each constructor fills a single field
        /// and leaves the others null.
        /// </summary>
        private readonly IFontResolver _fontResolver;
        private readonly Func<IFontsFactory> _fontFactoryCreator;
        private IFontsFactory _fontsFactory;

        ///<summary>
        /// Creates an instance of the provider using the specified font resolver.
        /// </summary>
        /// <param name="fontResolver">Font resolver which will be used to get font collection.</param>
        public CustomDocumentFontsFactory(IFontResolver fontResolver)
        {
            _fontResolver = fontResolver;
        }

        ///<summary>
        /// Creates an instance of the provider using the specified factory.
        /// </summary>
        /// <param name="fontsFactory">Font factory which will be used to get font collection.</param>
        public CustomDocumentFontsFactory(IFontsFactory fontsFactory)
        {
            _fontsFactory = fontsFactory;
        }

        ///<summary>
        /// Creates an instance of the provider using the specified factory creator.
        /// </summary>
        /// <param name="fontFactoryCreator">Function which will be called to create font factory to get font collection.</param>
        public CustomDocumentFontsFactory(Func<IFontsFactory> fontFactoryCreator)
        {
            _fontFactoryCreator = fontFactoryCreator;
        }

        FontCollection IDocumentFontsFactory.GetFonts(Document.Drawing.Font font)
        {
            // The creator runs lazily on first use and its result is cached, so it is called at
            // most once while it returns non-null.
            if (_fontsFactory == null && _fontFactoryCreator != null)
                _fontsFactory = _fontFactoryCreator();
            // The size is fixed at 10 because only name, style and weight select the collection; a
            // null factory or null result falls through to the resolver.
            var collection = _fontsFactory?.GetFonts(new FontInfo(font.Name, 10f, font.Italic ? FontStyle.Italic : FontStyle.Normal, font.Bold ? FontWeight.Bold : FontWeight.Normal, FontDecoration.None));
            if (collection is null)
            {
                // Built from a factory or creator with no resolver, an unmatched font yields null
                // rather than an empty collection.
                if (_fontResolver is null)
                    return null;
                collection = _fontResolver.GetFonts(font.Name, font.Bold, font.Italic);
            }

            return collection;
        }

        FontFallbackScope IDocumentFontsFactory.Scope
        {
            get
            {
                if (_fontsFactory is null && _fontFactoryCreator != null)
                    _fontsFactory = _fontFactoryCreator();
                // Factories that do not expose a scope default to using the font collection only.
                return _fontsFactory is IFontScope scope ? scope.FontFallbackScope : FontFallbackScope.FontCollectionOnly;
            }
        }

        FontCollection IDocumentGlobalFontsProvider.GetFonts()
        {
            if (_fontsFactory == null && _fontFactoryCreator != null)
                _fontsFactory = _fontFactoryCreator();
            // The factory is checked before the resolver, so a resolver is only consulted when the
            // instance was built with one.
            if (_fontsFactory is IGlobalFontsProvider gProvider)
                return gProvider.GetFonts();
            if (_fontResolver is IGlobalFontsProvider rProvider)
                return rProvider.GetFonts();
            return null;
        }
    }
}
