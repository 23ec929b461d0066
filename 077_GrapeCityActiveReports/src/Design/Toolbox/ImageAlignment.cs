namespace GrapeCity.ActiveReports.Design.Toolbox
{
  /// <summary>
  /// Aligment of the icons in the listbar groups of Designer's Toolbox.
  /// </summary>
  internal enum ImageAlignment
  {
    /// <summary>
    /// Align image to left corner
    /// </summary>
    Left,

    /// <summary>
    /// Align image to top corner
    /// </summary>
    Top,

    /// <summary>
    /// Align image to right corner
    /// </summary>
    Right,

    /// <summary>
    /// Align image to bottom corner
    /// </summary>
    Bottom
  }
}
