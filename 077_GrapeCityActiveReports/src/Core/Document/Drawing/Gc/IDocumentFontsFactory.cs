using System.ComponentModel;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
  /// <summary>
  /// Represents the interface to control what FonrCollection instanse will be returned according with font-family, bold and italic properties.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IDocumentFontsFactory
  {
    /// <summary>
    /// Returns implementation of FontCollection according with font-family, bold and italic properties of the font.
    /// </summary>
    FontCollection GetFonts(Font font);

    /// <summary>
    /// Gets value indicating in which layout the gc finds font.
    /// </summary>
    FontFallbackScope Scope { get; }
  }
}
