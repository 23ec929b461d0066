namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.Tools
{
  /// <summary>
  /// Values are set explicitly, so reordering members keeps each number stable.
  /// </summary>
  enum UnicodeDecodingConformance
  {
    Auto   = 0,
    Strict = 1,
    Compat = 2, // iso8859-1
    Loose  = 3  // utf-8 in iso8859-1
  }
}
