namespace GrapeCity.ActiveReports.Design.Toolbox
{
  /// <summary>
  /// Direction of timer scroll background text
  /// </summary>
  internal enum ScrollDirection
  {
    /// <summary>
    /// Scroll text from right to left
    /// </summary>
    Left,

    /// <summary>
    /// Scroll text from bottom to top
    /// </summary>
    Top,

    /// <summary>
    /// Scroll text from left to right
    /// </summary>
    Right,

    /// <summary>
    /// Scroll text from top to bottom
    /// </summary>
    Bottom
  }
}
