namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
  /// <summary>
  /// Algorithms for calculating where to break text lines.
  /// </summary>
  public enum LineBreakingAlgorithm
  {
    /// <summary>
    /// The default value. This algorithm breaks lines based on the Unicode space characters. This value is recommended.
    /// </summary>
    Unicode,
    /// <summary>
    /// The legacy algorithm. Does not break at Unicode space characters unless they are path of the GdiCharacterSet.
    /// </summary>
    Legacy,
  }
}
