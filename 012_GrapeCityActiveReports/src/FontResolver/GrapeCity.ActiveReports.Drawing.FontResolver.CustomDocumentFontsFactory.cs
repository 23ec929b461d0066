/*
 * Adapts one of three font sources to the document renderer's font interfaces: an IFontResolver, a
 * ready IFontsFactory, or a deferred factory creator. Each constructor fills only its own field.
 * Every member first builds the factory from the creator when none exists yet. The creator is
 * called on each access until it returns non-null, and after that its result is reused. Lookups
 * try the factory before the resolver. The fallback scope is OpenType unless the factory supplies
 * its own.
 */
using System;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using IFontsFactory = GrapeCity.ActiveReports.Drawing.Core.IFontsFactory;

namespace GrapeCity.ActiveReports.FontResolver
{
    /// <summary>Defines the font factory class used in the document rendering.</summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CLSCompliant(false)]
    public sealed class CustomDocumentFontsFactory : IDocumentFontsFactory, IDocumentGlobalFontsProvider
    {
        private readonly IFontResolver _fontResolver;
        private readonly Func<IFontsFactory> _fontFactoryCreator;
        /// <summary>
        /// Not readonly because the interface members fill it lazily from _fontFactoryCreator.
        /// </summary>
        private IFontsFactory _fontsFactory;

        /// <summary>Initializes a new instance of the CustomDocumentFontsFactory class.</summary>
        public CustomDocumentFontsFactory(IFontResolver fontResolver)
        {
            _fontResolver = fontResolver;
        }

        /// <summary>Initializes a new instance of the CustomDocumentFontsFactory class.</summary>
        public CustomDocumentFontsFactory(IFontsFactory fontsFactory)
        {
            _fontsFactory = fontsFactory;
        }

        /// <summary>Initializes a new instance of the CustomDocumentFontsFactory class.</summary>
        public CustomDocumentFontsFactory(Func<IFontsFactory> fontFactoryCreator)
        {
            _fontFactoryCreator = fontFactoryCreator;
        }

        GrapeCity.Documents.Text.FontCollection IDocumentFontsFactory.GetFonts(Document.Drawing.Font font)
        {
            if (_fontsFactory == null && _fontFactoryCreator != null)
            {
                _fontsFactory = _fontFactoryCreator();
            }
            // The size is fixed at 10 and decoration at None. Only the name, italic and bold of
            // the font choose the collection.
            var result = _fontsFactory?.GetFonts(new FontInfo(font.Name, 10, font.Italic ? FontStyle.Italic : FontStyle.Regular, font.Bold ? FontWeight.Bold : FontWeight.Regular, FontDecoration.None));
            // Falls back to the resolver when there is no factory or the factory found nothing.
            // With neither source, null is returned.
            if(result == null)
            {
                result = _fontResolver?.GetFonts(font.Name, font.Bold, font.Italic);
            }
            return result;
        }

        GrapeCity.Documents.Text.FontFallbackScope IDocumentFontsFactory.Scope
        {
            get
            {
                if (_fontsFactory == null && _fontFactoryCreator != null)
                {
                    _fontsFactory = _fontFactoryCreator();
                }
                // Only a factory implementing IFontScope can change the scope. A resolver-only
                // instance always reports OpenType.
                return (_fontsFactory as IFontScope)?.FontFallbackScope ?? Documents.Text.FontFallbackScope.OpenType;
            }
        }

        GrapeCity.Documents.Text.FontCollection IDocumentGlobalFontsProvider.GetFonts()
        {
            if (_fontsFactory == null && _fontFactoryCreator != null)
            {
                _fontsFactory = _fontFactoryCreator();
            }

            // The factory takes precedence over the resolver. The result is null when neither
            // implements IGlobalFontsProvider.
            if (_fontsFactory is IGlobalFontsProvider globalFontsFactory)
            {
                return globalFontsFactory.GetFonts();
            }

            if (_fontResolver is IGlobalFontsProvider resolver)
            {
                return resolver.GetFonts();
            }

            return null;
        }
    }
}
