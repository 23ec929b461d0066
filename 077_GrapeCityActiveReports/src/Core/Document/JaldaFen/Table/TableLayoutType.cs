namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System.ComponentModel;

  /// <summary>
  /// Table layout type for a table cell.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum TableLayoutType
  {
    /// <summary>
    /// specifies if the table should use an automated table layout algorithm based on the actual width layout and nested tables.
    /// This is considered the default table layout algorithm.
    /// </summary>
    AutoLayout,
    /// <summary>
    /// specified if the table should use a fixed layout algorithm.
    /// In the Fixed Width table layout, 
    /// the eight column width provided by the table overrides the natural 
    /// share of the cell's width. As soon as you specify a cell width, 
    /// the change is propagated to all the cells in the column. 
    /// The width of a table is calculated by multiplying the width defined by all
    /// columns by their width and then Converting in units type.
    /// </summary>
    FixedLayout
  }
}
