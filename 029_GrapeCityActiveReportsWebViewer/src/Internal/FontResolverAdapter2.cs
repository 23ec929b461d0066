/*
 * Adapts an IFontsFactory to the font resolver, scope and global-font interfaces used during
 * rendering. Members the factory does not implement fall back to fixed defaults or null.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  using GrapeCity.ActiveReports;
  using GrapeCity.ActiveReports.Drawing;
  using GrapeCity.ActiveReports.Drawing.Core;
  using GrapeCity.ActiveReports.Rdl;
  using GrapeCity.Documents.Text;

  internal sealed class FontResolverAdapter2 : IFontResolver, IFontScope, IGlobalFontsProvider
  {
    // configured IfontsFactory contained in IConfigurationManager.FontFactory
    // or the default FontsFactory
    private readonly IFontsFactory _fonts;

    public FontResolverAdapter2(IFontsFactory fontsFactory)
    {
      // A null factory falls back to the shared FontsFactory.Instance.
      _fonts = fontsFactory ?? FontsFactory.Instance;
    }

    /// <summary>
    /// Factories without IFontScope get GlobalFonts scope and EUDC enabled.
    /// </summary>
    public FontFallbackScope FontFallbackScope => (this._fonts as IFontScope)?.FontFallbackScope ?? FontFallbackScope.GlobalFonts;
    public bool WithEudc => (this._fonts as IFontScope)?.WithEudc ?? true;

    /// <summary>
    /// Size 10 is passed only to build the FontInfo; bold and italic map to weight and style.
    /// </summary>
    public FontCollection GetFonts(string family, bool bold, bool italic) => this._fonts.GetFonts(new FontInfo(family, 10f, italic ? FontStyle.Italic : FontStyle.Normal, bold ? FontWeight.Bold : FontWeight.Normal, FontDecoration.None));

    public FontCollection GetFonts()
    {
      // Returns null when the factory does not implement IGlobalFontsProvider.
      return (this._fonts as IGlobalFontsProvider)?.GetFonts();
    }
  }
}
