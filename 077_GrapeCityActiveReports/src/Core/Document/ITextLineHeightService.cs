using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Core.Document
{
  /// <summary>
  /// Provides functionality to find the line height for the specified font.
  /// </summary>
  public interface ITextLineHeightService
  {
    /// <summary>
    /// Returns the line height for the specified font.
    /// </summary>
    /// <param name="font">Font formatting to layout the text.</param>
    float GetLineHeight(Font font);
  }
}
