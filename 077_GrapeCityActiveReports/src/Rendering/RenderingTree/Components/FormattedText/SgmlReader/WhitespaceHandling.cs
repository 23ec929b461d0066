using System.Xml;

namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
  /// <summary>
  /// WhitespaceHandling enum
  /// </summary>
  public enum WhitespaceHandling
  {
    /// <summary>
    /// All whitespaces are returned.
    /// </summary>
    All,
    /// <summary>
    /// Whitespace within the root element is returned as Whitespace nodes. 
    /// Whitespaces outside the root element are ignored. 
    /// </summary>
    Significant,
    /// <summary>
    /// Whitespace nodes are never returned. 
    /// </summary>
    None
  }
}
