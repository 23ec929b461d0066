using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
  /// <summary>
  /// Interface for an object that is able to provide instance of global fonts for the document.
  /// You can use the interface in cases when you need font context for measurement and rendering with Gc.
  /// </summary>
  public interface IDocumentGlobalFontsProvider
  {
    /// <summary>
    /// Gets the global font collection for the current
    /// active reports document.
    /// </summary>
    FontCollection GetFonts();
  }
}
