/*
 * Adapts an IFontsFactory to the font resolver, scope and global-font interfaces by forwarding
 * each call to it. When given null, it uses the shared FontsFactory.Instance.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    using FontStyle = GrapeCity.ActiveReports.Drawing.FontStyle;
    internal sealed class FontResolverAdapter2 : IFontResolver, IFontScope, IGlobalFontsProvider
    {
        private readonly IFontsFactory factory;
        public FontResolverAdapter2(IFontsFactory fontsFactory)
        {
            factory = fontsFactory ?? FontsFactory.Instance;
        }

        /// <summary>
        /// When the factory doesn't implement IFontScope, these fall back to CurrentOnly and true.
        /// </summary>
        public FontFallbackScope FontFallbackScope => (factory as IFontScope)?.FontFallbackScope ?? FontFallbackScope.CurrentOnly;
        public bool WithEudc => (factory as IFontScope)?.WithEudc ?? true;

        FontCollection IFontResolver.GetFonts(string family, bool bold, bool italic)
        {
            // The size is fixed at 10; only the family, bold and italic reach the factory, with no
            // decoration.
            return factory.GetFonts(new FontInfo(family, 10f, italic ? FontStyle.Italic : 0, bold ? FontWeight.Bold : FontWeight.Normal, FontDecoration.None));
        }

        FontCollection IGlobalFontsProvider.GetFonts()
        {
            return (factory as IGlobalFontsProvider)?.GetFonts();
        }
    }
}
