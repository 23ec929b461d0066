namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System.ComponentModel;

  /// <summary>
  /// Cell site for a single cell.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ICellSite
  {
    /// <summary>
    /// Gets the next cell site.
    /// </summary>
    ITableCell TableCell { get; }

    /// <summary>
    /// Gets the <see cref="BaseTable"/>.
    /// </summary>
    BaseTable Table { get; }
  }
}
