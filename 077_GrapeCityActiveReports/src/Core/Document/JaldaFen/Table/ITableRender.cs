namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
  using System.ComponentModel;

  /// <summary>
  /// Interface to render the table.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ITableRender
  {
    /// <summary>
    /// Renders the <see cref="BaseTable"/>.
    /// </summary>
    /// <param name="table"><see cref="BaseTable"/> to be rendered.</param>
    /// <param name="context"><see cref="IRenderContext"/> in which the table is rendered.
    /// </param>
    /// <returns><b>true</b>.</returns>
    bool TableRender(BaseTable table, IRenderContext context);

    /// <summary>
    /// Renders the <see cref="Row"/> of the table.
    /// </summary>
    /// <param name="row"><see cref="Row"/> to be rendered.</param>
    /// <param name="context"><see cref="IRenderContext"/> in which the row is rendered.</param>
    /// <returns><b>true</b>.</returns>
    bool RowRender(Row row, IRenderContext context);

    /// <summary>
    /// Renders the <see cref="ITableCell"/> object in the table.
    /// </summary>
    /// <param name="cell">Cell to be rendered.</param>
    /// <param name="context">Rendercontext to render the cell.</param>
    /// <returns><b>true</b>.</returns>
    bool CellRender(ITableCell cell, IRenderContext context);
  }
}
