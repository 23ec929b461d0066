namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System.ComponentModel;

  /// <summary>
  /// Width unit type.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum UnitType
  {
    /// <summary>
    /// Auto
    /// </summary>
    Auto,
    /// <summary>
    /// Pixel
    /// </summary>
    Pixel,
    /// <summary>
    /// Percentage
    /// </summary>
    Percentage,
    /// <summary>
    /// Inches
    /// </summary>
    Inches,
    /// <summary>
    /// Twip
    /// </summary>
    Twips
  }
}
