namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System.ComponentModel;

  /// <summary>
  /// Enumerate the cell alignment types
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum CellAlignmentTypes
  {
    /// <summary>
    /// Topmost/Leftmost
    /// </summary>
    Near,
    /// <summary>
    /// Centered
    /// </summary>
    Center,
    /// <summary>
    /// Bottommost/Rightmost
    /// </summary>
    Far,
  }
}
