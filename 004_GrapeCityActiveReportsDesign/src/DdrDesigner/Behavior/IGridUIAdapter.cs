using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// Provides access to the current <see cref="GridUI"/> instance abstracting from the {Data,{Table,Tablix}}Region implementation specifics.
    /// </summary>
    internal interface IGridUIAdapter
    {
        /// <summary>
        /// Gets the <see cref="GridUI"/> instance.
        /// </summary>
        GridUI GridUI { get; }

        /// <summary>
        /// Row heights of the tablereport.
        /// </summary>
        IList<Length> RowHeights { get; }

        /// <summary>
        /// Column widths of the tablereport.
        /// </summary>
        IList<Length> ColumnWidths { get; }

        /// <summary>
        /// Returns the header image drawn for the given row index.
        /// </summary>
        RowHeaderImage GetRowHeaderImage(int row);

        CellCollection Cells { get; }

        /// <summary>
        /// Updates a <see cref="GridUI"/> instance.
        /// </summary>
        void Update();

        /// <summary>
        /// Returns the object that stands behind a column, for example for the property grid.
        /// </summary>
        object GetComponentForColumn(int columnIndex);

        object GetComponentForRow(int rowIndex);

        /// <summary>
        /// Returns the cells currently selected in the grid.
        /// </summary>
        GridSelection GetSelection();

        /// <summary>
        /// Returns an <see cref="System.Guid"/> value that denotes this IGridUIAdapter context.
        /// </summary>
        System.Guid GetUIContext();

        /// <summary>
        /// Grows the listed rows by heightIncrease; minRowSize is passed along as each row's lower
        /// bound.
        /// </summary>
        void IncreaseRowsHeight(System.Collections.ICollection rowsIndex, GrapeCity.ActiveReports.PageReportModel.Length heightIncrease, GrapeCity.ActiveReports.PageReportModel.Length minRowSize);

        /// <summary>
        /// Grows the listed columns by widthIncrease; minColumnSize is passed along as each
        /// column's lower bound.
        /// </summary>
        void IncreaseColumnsWidth(System.Collections.ICollection columnsIndex, GrapeCity.ActiveReports.PageReportModel.Length widthIncrease, GrapeCity.ActiveReports.PageReportModel.Length minColumnSize);

        bool CanSizeColumn(int columnIndex);
        bool CanSizeRow(int rowIndex);
        /// <summary>
        /// Returns whether the report item was placed in the cell.
        /// </summary>
        bool AssignReportItemToCell(ReportItem reportItem, Cell cell);
        /// <summary>
        /// direction tells whether dropped data goes into the cell or is inserted beside it.
        /// </summary>
        bool AssignDataToCell(DataObjectNavigator dataNavigator, Cell cell, Cell.DropInsertDirection direction);
        /// <summary>
        /// Compares the current point with the previous point to pick the insert direction.
        /// </summary>
        Cell.DropInsertDirection GetDropInsertDirection(Cell cell, Point point, Point prevPoint);
        /// <summary>
        /// Processes key events arguments.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> that contains the event data.</param>
        /// <returns><c>true</c> if the message was processed and <c>false</c> otherwise </returns>
        bool MoveSelection(KeyEventArgs e);
    }
}
