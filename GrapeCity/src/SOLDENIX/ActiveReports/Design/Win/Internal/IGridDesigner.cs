/*
 * Describes a grid-shaped designer: row heights and column widths as Length lists, cell ranges, a
 * selection, and components per row and column. It also covers resizing, placing report items or
 * dragged data into cells, and keyboard-driven selection moves.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal interface IGridDesigner
    {
        GridController GridUI { get; }
        IList<Length> RowHeights { get; }
        IList<Length> ColumnWidths { get; }
        ImageWithText GetRowHeaderImage(int rowIndex);
        CellRangeList Cells { get; }
        void Update();
        object GetComponentForColumn(int columnIndex);
        object GetComponentForRow(int rowIndex);
        GridSelection GetSelection();
        System.Guid GetUIContext();
        /// <summary>
        /// indexes is a non-generic ICollection, so the compiler does not check its element type;
        /// the increment and the minimum are both Length values.
        /// </summary>
        void IncreaseRowsHeight(ICollection indexes, Length incValue, Length minHeight);
        void IncreaseColumnsWidth(ICollection indexes, Length incValue, Length minWidth);
        bool CanSizeColumn(int index);
        bool CanSizeRow(int index);
        bool AssignReportItemToCell(ReportItem reportItem, CellRange2 cell);
        bool AssignDataToCell(DataObjectNavigator dataNavigator, CellRange2 column, CellRange2.DropInsertDirection direction);
        /// <summary>
        /// Takes two drop points, one on the surface and one within the target column, and returns
        /// the direction type that AssignDataToCell accepts.
        /// </summary>
        CellRange2.DropInsertDirection GetDropInsertDirection(CellRange2 column, Point dropPointOnSurface, Point dropPointInColumn);
        bool MoveSelection(KeyEventArgs e);
    }
}
