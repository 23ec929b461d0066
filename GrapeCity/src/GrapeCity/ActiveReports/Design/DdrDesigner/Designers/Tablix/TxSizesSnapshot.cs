using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;

/// Stores current state of tablix size properties, including display size and individual column widths and row heights.
internal class TxSizesSnapshot
{
  public Size DisplaySize { get; set; }
  /// <summary>
  /// Null when widths were not captured.
  /// </summary>
  public List<Length>? ColumnWidths;
  public List<Length>? RowHeights;
}
