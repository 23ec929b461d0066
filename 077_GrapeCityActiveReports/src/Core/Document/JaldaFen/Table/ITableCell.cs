namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using GrapeCity.ActiveReports.Core.Document;
  using GrapeCity.ActiveReports.Document.Drawing.Tables;

  /// <summary>
  /// Cell table interface.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ITableCell : IDisposable
  {
    /// <summary>
    /// Gets or sets the cell attributes.
    /// </summary>
    TableCellAttributes Attributes { get; set; }

    /// <summary>
    /// Gets the object element/tag name.
    /// </summary>
    string TagName { get; }

    /// <summary>
    /// Occurs when property changing within the cell.
    /// </summary>
    [Browsable(false)]
    event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets the cell bounds.
    /// </summary>
    RectangleF Bounds { get; }

    /// <summary>
    /// Gets or sets the value indicating whether to display
    /// the specified object on the document.
    /// </summary>
    /// <value><c>true</c> when truly appears on the document.</value>
    bool Visible { get; set; }

    /// <summary>
    /// Copies the cell and it contents.
    /// </summary>
    /// <returns>The copy of the cell.</returns>
    ITableCell Clone();
  }
}
