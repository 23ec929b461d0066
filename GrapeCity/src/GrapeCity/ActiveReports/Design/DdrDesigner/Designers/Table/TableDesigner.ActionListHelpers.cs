/*
 * Works out whether the table designer's context commands are enabled, and carries out the table
 * edits behind them: merging and splitting cells, inserting columns and rows, adding or removing a
 * whole row collection, drawing border outlines and pasting into a cell. The Update*Status methods
 * only read the GridSelection from the owning designer and the table model, and return a
 * CommandState. The editing methods change the PageReportModel table inside a designer
 * transaction. Afterwards they rebuild the designer's row and column caches with
 * InitializeColumnsAndRows, reset gridUI and select the new row or column. Several of them lay
 * span-aware rows out as a row-by-column matrix from GetMatrix, where a null entry is treated as a
 * position covered by another cell's span.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
	/// Provides design-time support for Table report item.
	/// </summary>
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        internal sealed partial class TableActionList : TextFormattingDesigner
        {
            /// <summary>
            /// Gets a value that determines if the Merge Cells command is enabled.
            /// </summary>
            /// <param name="selectionStatus">A bit mask of the requested command to calculate.</param>
            /// <returns>The state of the command.</returns>
            private CommandState UpdateMergeCellsStatus(int selectionStatus)
            {
                // Set when a cell outside the selection still has a selection inside its own
                // subgrid; merging is then refused even if the selected shape is otherwise valid.
                bool hasHalfSelectedGridCells = false;
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                //check if selection has half cells which belong to subgrids
                foreach (CellRange2 cell in designer.cells)
                {
                    // Only cells that are not selected themselves are tested, so a fully selected
                    // cell whose subgrids are also selected does not block the merge.
                    if (!selection.IsCellSelected(cell) && GridController.TestSubGridsHaveSelection(cell))
                    {
                        hasHalfSelectedGridCells = true;
                        break;
                    }
                }

                // An empty selection disables the command. This check comes after the subgrid scan
                // because that scan does not depend on the selected cells.
                if (selection.Cells == null || selection.Cells.Length == 0)
                    return new CommandState(false, false);
                // Selected cells are grouped by the section and group number of their first row,
                // and every group must form a valid merge on its own. For example, two adjacent
                // header cells and two adjacent detail cells give two groups of two and can be
                // enabled, while a single header cell together with two detail cells fails because
                // one group has only one cell.
                return new CommandState(selection.Cells.Select(ce => new
                {
                    cell = ce,
                    rowGroup = designer.tableRows[ce.FirstRow]
                }).GroupBy(ce => (ce.rowGroup.TableSection, ce.rowGroup.GroupNumber), ce => ce.cell).All(ch =>
                {
                    List<CellRange2> list = ch.ToList();
                    CellRange selectionToAdd = new CellRange(list);
                    // A group with one cell has nothing to merge. CheckShape decides whether the
                    // cells of the group make up a mergeable block.
                    return list.Count > 1 && selectionToAdd.CheckShape();
                }) && !hasHalfSelectedGridCells, false);
            }

            /// <summary>
            /// Enabled only while the header has at least one row. The footer and details checks
            /// below follow the same pattern.
            /// </summary>
            private CommandState UpdateTableHeaderStatus(int selectionStatus)
            {
                return new CommandState(designer.ReportItem.Header.TableRows.Count > 0);
            }

            private CommandState UpdateTableFooterStatus(int selectionStatus)
            {
                return new CommandState(designer.ReportItem.Footer.TableRows.Count > 0);
            }

            private CommandState UpdateTableDetailsStatus(int selectionStatus)
            {
                // Details may be null, unlike Header and Footer here, so it is checked before its
                // rows are counted.
                return new CommandState(designer.ReportItem.Details != null && designer.ReportItem.Details.TableRows.Count > 0);
            }

            /// <summary>
            /// Gets a value that determines if the Edit Group command is enabled.
            /// </summary>
            /// <param name="selectionStatus">A bit mask of the requested command to calculate.</param>
            /// <returns>The state of the command.</returns>
            private CommandState UpdateEditGroupStatus(int selectionStatus)
            {
                // Also disabled when the designer has no row cache yet, because the loop below
                // indexes tableRows by the selected row numbers.
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                if (selection.Rows == null || selection.Rows.Length == 0 || designer.tableRows == null)
                {
                    return new CommandState(false, false);
                }
                for (int r = 0; r < selection.Rows.Length; r++)
                {
                    int rowIndex = selection.Rows[r];
                    // A row qualifies if it belongs to a group (GroupNumber not 0) or sits in
                    // Details. A header or footer row with group number 0 belongs to the table
                    // itself, so one such row in the selection disables Edit Group.
                    if (designer.tableRows[rowIndex].GroupNumber == 0 && designer.tableRows[rowIndex].TableSection != TableSection.Details)
                    {
                        return new CommandState(false, false);
                    }
                }
                return new CommandState(true, false);
            }

            /// <summary>
            /// Gets a value that determines if the Delete Groups command is enabled.
            /// </summary>
            /// <param name="selectionStatus">A bit mask of the requested command to calculate.</param>
            /// <returns>The state of the command.</returns>
            private CommandState UpdateDeleteGroupsStatus(int selectionStatus)
            {
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                if (selection.Rows == null || selection.Rows.Length == 0 || designer.tableRows == null)
                {
                    return new CommandState(false, false);
                }
                // Without a default collection, the last remaining table group cannot be deleted,
                // so at least two groups must exist.
                if (!designer.ReportItem.HasDefaultCollection() && designer.ReportItem.TableGroups.Count <= 1)
                {
                    return new CommandState(false, false);
                }
                for (int r = 0; r < selection.Rows.Length; r++)
                {
                    int rowIndex = selection.Rows[r];
                    // Unlike Edit Group, detail rows with group number 0 also disable deletion, so
                    // every selected row must belong to a numbered group.
                    if (designer.tableRows[rowIndex].GroupNumber == 0)
                    {
                        return new CommandState(false, false);
                    }
                }
                return new CommandState(true, false);
            }

            /// <summary>
            /// Gets a value that determines if the Delete Column command is enabled.
            /// </summary>
            /// <param name="selectionStatus">A bit mask of the requested command to calculate.</param>
            /// <returns>The state of the command.</returns>
            private CommandState UpdateDeleteColumnStatus(int selectionStatus)
            {
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                // Enabled for one or more selected columns but never for all of them, so the table
                // always keeps at least one column. For example, with 3 columns, selecting 2 is
                // allowed and selecting 3 is not.
                return new CommandState(selection.Columns != null && selection.Columns.Length > 0 && selection.Columns.Length < designer.ReportItem.TableColumns.Count, false);
            }

            private CommandState UpdateDeleteRowsStatus(int selectionStatus)
            {
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                // Same rule for rows: at least one row must be selected, and at least one row must
                // be left over.
                return new CommandState(selection.Rows != null && selection.Rows.Length > 0 && designer.tableRows != null && selection.Rows.Length < designer.tableRows.Length, false);
            }

            private CommandState UpdateDeleteStatus(int selectionStatus)
            {
                // The second argument is false only when the table component itself is the primary
                // selection; the first argument is always true.
                bool supported = !ReferenceEquals(designer.SelectionService.PrimarySelection, table);
                return new CommandState(true, supported, false);
            }

            /// <summary>
            /// Gets a value that determines if the Copy or Cut command is enabled.
            /// </summary>
            /// <param name="selectionStatus">A bit mask of the requested command to calculate.</param>
            /// <returns>The state of the command.</returns>
            private CommandState UpdateCopyCutStatus(int selectionStatus)
            {
                bool enabled = false;
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                // Copy and Cut need at least one selected cell; otherwise only their second
                // argument changes.
                if (selection.Cells != null)
                {
                    if (selection.Cells.Length > 0)
                    {
                        enabled = true;
                    }
                }
                return new CommandState(true, enabled, false);
            }

            /// <summary>
            /// Gets a value that determines if the Paste command is enabled.
            /// </summary>
            /// <param name="selectionStatus">A bit mask of the requested command to calculate.</param>
            /// <returns>The state of the command.</returns>
            private CommandState UpdatePasteStatus(int selectionStatus)
            {
                bool enabled = false;
                GridSelection selection = ((IGridDesigner)designer).GetSelection();
                if (selection.Cells != null)
                {
                    // Paste targets exactly one cell, and the clipboard must hold a report-item
                    // data object whose serialized collection has exactly one item, because
                    // DeserializeClipboard places a single item.
                    if (selection.Cells.Length == 1)
                    {
                        if (DataObjectService != null &&
                            DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(),
                                (DataObjectNavigator.Category.ReportItem)))
                        {
                            SerializedReportItemCollection clipboardContent = Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection)) as SerializedReportItemCollection;
                            if (clipboardContent != null)
                            {
                                if (clipboardContent.Count == 1)
                                {
                                    enabled = true;
                                }
                            }
                        }
                    }
                }
                return new CommandState(true, enabled, false);
            }
            /// <summary>
            /// Applies border  style to the cell's subset
            /// </summary>
            /// <param name="rows">Subset of cell to measure</param>
            /// <param name="selectedGrid">The list containing the row and column indexes of selected cells.</param>
            /// <param name="selectionRow">First row index of the selection.</param>
            /// <param name="style">Border style to apply</param>
            /// <param name="name">BorderWidth</param>
            static private void ApplyBorderStyles(TableRowCollection rows, SelectionShape selectedGrid, int selectionRow,
                            BorderDefaults.BorderSpec style, string name)
            {
                // Any missing input or an empty row collection leaves all styles unchanged.
                if (rows == null)
                {
                    return;
                }
                if (selectedGrid == null)
                {
                    return;
                }
                if (rows.Count == 0)
                {
                    return;
                }

                // Styles are assigned through the Style property descriptor of ReportItem, so
                // ApplyStylesToCell sets the whole Style through the component model and does not
                // edit the item's Style in place.
                PropertyDescriptor pd = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.ReportItem))["Style"];

                // covered[r] holds the grid columns of row r occupied by cells spanning down from
                // earlier rows. It stays null for rows that no span reaches.
                var covered = new HashSet<int>[rows.Count];
                for (int r = 0; r < rows.Count; r++)
                {
                    GrapeCity.ActiveReports.PageReportModel.TableRow rowModel = rows[r];
                    // The column index is shifted by each cell's ColSpan minus one, and by the
                    // columns taken by cells spanning down from rows above, so that c plus this
                    // offset gives the grid column. For example, after a cell with ColSpan 3 at
                    // c = 0, the next cell (c = 1) maps to grid column 3.
                    int actualColumnIndex = 0;
                    for (int c = 0; c < rowModel.TableCells.Count; c++)
                    {
                        GrapeCity.ActiveReports.PageReportModel.TableCell cellModel = rowModel.TableCells[c];
                        // Skips grid columns already taken by a row span from above, so the cell
                        // lands on the first free column. For example, if columns 0 and 1 of this
                        // row are covered, the first cell (c = 0) maps to grid column 2.
                        while (covered[r] != null && covered[r].Contains(c + actualColumnIndex))
                            actualColumnIndex++;
                        // Records every column this cell covers in each later row its RowSpan
                        // reaches, limited to the rows in this collection. A cell with RowSpan 2
                        // and ColSpan 2 at grid column 1 marks columns 1 and 2 in the next row.
                        for (var below = r + 1; below < r + cellModel.RowSpan && below < rows.Count; below++)
                        {
                            if (covered[below] == null)
                                covered[below] = new HashSet<int>();
                            for (var k = 0; k < cellModel.ColSpan; k++)
                                covered[below].Add(c + actualColumnIndex + k);
                        }
                        // Only the cell's top-left grid position is tested. A spanning cell whose
                        // origin lies outside the selection gets no border, even if it overlaps
                        // the selection.
                        if (selectedGrid.ContainsCell(selectionRow + r, c + actualColumnIndex))
                        {
                            // The last two arguments are the first and last rows of this
                            // collection, not of the selection, so cells in the collection's first
                            // or last row always get a top or bottom edge.
                            BorderFlags outLineCellIndentify = CalculateBorderFlags(selectedGrid, selectionRow + r, c + actualColumnIndex, cellModel.ColSpan, selectionRow, selectionRow + rows.Count - 1);
                            ApplyStylesToCell(cellModel, outLineCellIndentify, style, name, pd);
                        }
                        actualColumnIndex += cellModel.ColSpan - 1;
                    }
                }
            }

            /// <summary>
            /// Calculates border flags to apply
            /// </summary>
            /// <param name="selectedGrid">The originally selected cells.</param>
            /// <param name="actualRow">The actual row index.</param>
            /// <param name="selectionColumn">The selected column index.</param>
            /// <param name="colSpan">The column span of the cell.</param>
            /// <param name="selectionRow">The selected row index.</param>
            /// <param name="selectedLastRow">The last row index of selected cells.</param>
            /// <returns>Border flags</returns>
            static private BorderFlags CalculateBorderFlags(SelectionShape selectedGrid, int actualRow,
                int selectionColumn, int colSpan, int selectionRow, int selectedLastRow)
            {
                // A side is flagged when the neighbouring grid position on that side is outside
                // the selection, so only the outline of the selected region gets a border.
                BorderFlags outLineCellIndentify = BorderFlags.None;
                // The left neighbour is the column just before the cell. For column 0 that is
                // column -1, which the selection is expected not to contain, so cells on the
                // table's left edge get a left border.
                if (!selectedGrid.ContainsCell(actualRow, selectionColumn - 1))
                {
                    outLineCellIndentify |= BorderFlags.Left;
                }
                // The right neighbour is the first column after the whole span. A cell at column 2
                // with ColSpan 2 checks column 4.
                if (!selectedGrid.ContainsCell(actualRow, (selectionColumn + colSpan)))
                {
                    outLineCellIndentify |= BorderFlags.Right;
                }
                int containsTopCellNumber = 0;
                int containsBottomCellNumber = 0;
                // The top and bottom neighbours are counted across every column the cell spans.
                // One missing position is enough to draw that edge, so a wide cell under a
                // narrower selected cell still gets a top border.
                for (int i = 0; i < colSpan; i++)
                {
                    if (selectedGrid.ContainsCell(actualRow - 1, (selectionColumn + i)))
                    {
                        containsTopCellNumber++;
                    }
                    if (selectedGrid.ContainsCell(actualRow + 1, (selectionColumn + i)))
                    {
                        containsBottomCellNumber++;
                    }
                }

                if (containsTopCellNumber != colSpan)
                {
                    outLineCellIndentify |= BorderFlags.Top;
                }

                if (containsBottomCellNumber != colSpan)
                {
                    outLineCellIndentify |= BorderFlags.Bottom;
                }

                // These two checks add to the neighbour tests: the first and last rows of the
                // measured range are always outlined. For example, a 2x2 selection at rows 5-6,
                // columns 0-1, gives the cell at (5,0) Left and Top. It gets no Right flag because
                // (5,1) is selected, and no Bottom flag because (6,0) is selected.
                if (actualRow == selectionRow)
                {
                    outLineCellIndentify |= BorderFlags.Top;
                }
                if (actualRow == selectedLastRow)
                {
                    outLineCellIndentify |= BorderFlags.Bottom;
                }
                return outLineCellIndentify;
            }

            /// <summary>
            /// Applies styles to the cell
            /// </summary>
            /// <param name="cellModel">Cell containing target reportItem</param>
            /// <param name="outLineCellIndentify">Gets a flag indicating how style will apply</param>
            /// <param name="style">Border style to apply</param>
            /// <param name="name">BorderWidth</param>
            /// <param name="pd">PropertyDescriptor</param>
            static private void ApplyStylesToCell(GrapeCity.ActiveReports.PageReportModel.TableCell cellModel, BorderFlags outLineCellIndentify,
                            BorderDefaults.BorderSpec style, string name, PropertyDescriptor pd)
            {
                // With no sides flagged, the Style property is not set at all, which avoids a
                // property change with nothing to change.
                if (outLineCellIndentify == BorderFlags.None)
                {
                    return;
                }
                // Only the first report item in the cell is styled. Editing a clone keeps the
                // current Style untouched until the single SetValue call assigns the finished
                // copy.
                Style bordered = ReportDesignHelpers.Clone(cellModel.ReportItems[0].Style) as Style;

                if ((outLineCellIndentify & BorderFlags.Top) == BorderFlags.Top)
                {
                    // Each flagged side gets the same style, colour and width; the name argument
                    // supplies the width expression.
                    bordered.BorderStyle.Top = ExpressionInfo.FromString(style.Style);
                    bordered.BorderColor.Top = ExpressionInfo.FromString(style.Color);
                    bordered.BorderWidth.Top = ExpressionInfo.FromString(name);
                }
                if ((outLineCellIndentify & BorderFlags.Bottom) == BorderFlags.Bottom)
                {
                    bordered.BorderStyle.Bottom = ExpressionInfo.FromString(style.Style);
                    bordered.BorderColor.Bottom = ExpressionInfo.FromString(style.Color);
                    bordered.BorderWidth.Bottom = ExpressionInfo.FromString(name);
                }
                if ((outLineCellIndentify & BorderFlags.Left) == BorderFlags.Left)
                {
                    bordered.BorderStyle.Left = ExpressionInfo.FromString(style.Style);
                    bordered.BorderColor.Left = ExpressionInfo.FromString(style.Color);
                    bordered.BorderWidth.Left = ExpressionInfo.FromString(name);
                }

                if ((outLineCellIndentify & BorderFlags.Right) == BorderFlags.Right)
                {
                    bordered.BorderStyle.Right = ExpressionInfo.FromString(style.Style);
                    bordered.BorderColor.Right = ExpressionInfo.FromString(style.Color);
                    bordered.BorderWidth.Right = ExpressionInfo.FromString(name);
                }
                // Assigning through the descriptor replaces the item's whole Style with the edited
                // clone.
                pd.SetValue(cellModel.ReportItems[0], bordered);
            }

            /// <summary>
            /// Splits the cell.
            /// </summary>
            /// <param name="cell">The cell.</param>
            /// <param name="items">The re items collection to save.</param>
            private void SplitCell(CellRange2 cell, ICollection<GrapeCity.ActiveReports.PageReportModel.ReportItem> items)
            {
                // The matrix covers rows 0 through the cell's last row, so its row indices match
                // the designer's grid row numbers used below.
                GrapeCity.ActiveReports.PageReportModel.TableCell[,] matrix = GetMatrix(this.GetRows(0, cell.LastRow), table.TableColumns.Count);

                GrapeCity.ActiveReports.PageReportModel.TableRow sourceRow = designer.tableRows[cell.FirstRow].Row;
                // The merged cell is kept at its top-left position and shrunk to one row by one
                // column. Its report item is handed back first through items.
                GrapeCity.ActiveReports.PageReportModel.TableCell sourceCell = matrix[cell.FirstRow, cell.FirstColumn];
                sourceCell.ColSpan = 1;
                sourceCell.RowSpan = 1;
                items.Add(sourceCell.ReportItems[0]);

                for (int i = cell.FirstRow; i <= cell.LastRow; i++)
                {
                    GrapeCity.ActiveReports.PageReportModel.TableRow row = designer.tableRows[i].Row;
                    for (int j = cell.FirstColumn; j <= cell.LastColumn; j++)
                    {
                        // Every other position the merged cell covered gets a clone of the shrunk
                        // source cell. For example, a 2x2 cell at rows 3-4, columns 1-2, keeps
                        // (3,1) and produces clones at (3,2), (4,1) and (4,2).
                        if (!ReferenceEquals(row, sourceRow) || j != cell.FirstColumn)
                        {
                            GrapeCity.ActiveReports.PageReportModel.TableCell clonedCell = designer.CloneCell(sourceCell);
                            // The clone's report item is reported only when the clone holds
                            // exactly one item.
                            if (clonedCell.ReportItems.Count == 1)
                            {
                                items.Add(clonedCell.ReportItems[0]);
                            }
                            matrix[i, j] = clonedCell;
                        }
                    }
                }

                // Each affected row is rebuilt from the matrix in column order. Null entries are
                // still covered by other cells' spans, so they are left out rather than added as
                // empty cells.
                for (int i = cell.FirstRow; i <= cell.LastRow; i++)
                {
                    GrapeCity.ActiveReports.PageReportModel.TableRow row = designer.tableRows[i].Row;
                    row.TableCells.Clear();
                    for (int j = 0; j < table.TableColumns.Count; j++)
                    {
                        GrapeCity.ActiveReports.PageReportModel.TableCell cell2 = matrix[i, j];
                        if (cell2 != null)
                        {
                            row.TableCells.Add(cell2);
                        }
                    }
                }
            }

            /// <summary>
            /// Inserts a number of new columns into the underlying Table and its data model.
            ///</summary>
            ///<param name="insertedAfter">True to insert new columns after the selected one; otherwise, false.</param>
            ///<param name="columnCount">The number of columns to insert.</param>
            ///<returns>true if columns were successfully inserted; otherwise, false.</returns>
            private bool InsertColumns(bool insertedAfter, int columnCount)
            {
                // Returns false without opening a transaction when there is no table or the count
                // is not positive.
                if (designer == null || designer.ReportItem == null)
                {
                    return false;
                }
                if (columnCount <= 0)
                {
                    return false;
                }
                IUIService uiService = (IUIService)designer.GetDesignerHost().GetService((typeof(IUIService)));
                // From here on the finally block always closes the transaction, even on the early
                // return when no column is selected.
                designer.StartTransaction();
                try
                {
                    bool isParentGrid = designer.IsParentGrid;
                    TableColumn col = designer.SelectionService.PrimarySelection as TableColumn;
                    if (col == null)
                    {
                        return false;
                    }
                    // A negative index is clamped to 0, so the new columns go at the start.
                    int index = col.Index;
                    if (index < 0)
                    {
                        index = 0;
                    }
                    PageReportModel.TableColumn tableColumn = null;
                    for (int i = 0; i < columnCount; i++)
                    {
                        // When inserting after, the index moves forward on each pass, so the new
                        // columns follow one another. When inserting before, each one goes in at
                        // the same index and pushes the previous ones right. The first column
                        // created is then the rightmost of the new ones.
                        if (insertedAfter)
                        {
                            index++;
                        }
                        PageReportModel.TableColumn col2 = new PageReportModel.TableColumn();
                        if (i == 0)
                        {
                            tableColumn = col2;
                        }
                        // Each new column copies the selected column's width.
                        col2.Width = col.Width; //set parent column width for inserting 
                        designer.InsertColumn(index, col2);
                        // The designer's caches and grid are rebuilt after each insertion, because
                        // the next InsertColumn and the width adjustment rely on the current
                        // layout.
                        designer.InitializeColumnsAndRows(isParentGrid, false);
                        designer.gridUI.Reset(true);

                        // A table that is not inside a parent grid grows by one column width per
                        // inserted column.
                        if (!isParentGrid)
                        {
                            designer.gridUI.AdjustWidth(col.Width);
                        }
                    }
                    // The first created column is located again after all insertions, because its
                    // index may have shifted; it then becomes the selection.
                    index = designer.FindColumn(tableColumn);
                    if (index >= 0)
                    {
                        designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForColumn(index) },
                            SelectionTypes.Replace);
                    }
                }
                finally
                {
                    // The transaction is kept only if the table's width still fits its maximal
                    // size. Inside a parent grid it must also be at least the minimal size. When
                    // the check fails, the rollback message is shown.
                    bool result = designer.IsParentGrid ?
                        designer.MaximalSize.Width >= designer.ComponentWidth && designer.MinimalSize.Width <= designer.ComponentWidth :
                        designer.MaximalSize.Width >= designer.ComponentWidth;
                    designer.EndTransaction(result);

                    if (!result && uiService != null)
                    {
                        uiService.ShowMessage(CommonResources.TableOperationRollbackMessage, CommonResources.TableOperationCaption, MessageBoxButtons.OK);
                    }
                }
                return true;
            }

            /// <summary>
            /// Inserts a new row into the underlying Table and its data model.
            ///</summary>
            ///<param name="insertedAfter">True to insert new row after the selected one; otherwise, false.</param>
            ///<returns>true if a row was successfully inserted; otherwise, false.</returns>
            private bool InsertRow(bool insertedAfter)
            {
                if (designer == null || designer.ReportItem == null)
                {
                    return false;
                }
                // Only a selected TableRow that is backed by a model row can be the anchor for the
                // insertion.
                TableRow row = designer.SelectionService.PrimarySelection as TableRow;
                if (row == null || row.Row == null)
                {
                    return false;
                }
                IUIService uiService = (IUIService)designer.GetDesignerHost().GetService((typeof(IUIService)));
                designer.StartTransaction();
                try
                {
                    bool isParentGrid = designer.IsParentGrid;
                    // The new row goes into the same Details or header/footer collection as the
                    // selected row. Any other parent ends the call with false.
                    TableRowCollection rows = GetParentRowCollection(row.Row);
                    if (rows == null)
                    {
                        return false;
                    }
                    // Inserting after means placing the new row at the next position in that
                    // collection.
                    int index = rows.IndexOf(row.Row);
                    if (insertedAfter)
                    {
                        index++;
                    }
                    // define cell count
                    int count = table.TableColumns.Count;
                    // Inserting at the very start or end cannot cut through a row span, so a full
                    // row with one cell per column is used there.
                    if (index != 0 && index != rows.Count)
                    {
                        // A row with fewer cells than columns has cells that span columns or is
                        // partly covered by spans from above, so its layout is worked out from the
                        // matrix.
                        if (rows[index].TableCells.Count != table.TableColumns.Count)
                        {
                            GrapeCity.ActiveReports.PageReportModel.TableCell[,] cells = GetMatrix(rows, table.TableColumns.Count);
                            for (int j = 0; j < table.TableColumns.Count; j++)
                            {
                                GrapeCity.ActiveReports.PageReportModel.TableCell cell = cells[index, j];
                                int r = index;
                                if (cell == null)
                                {
                                    // A null position at the insertion row is covered by a cell
                                    // above. That cell is found by walking up and its RowSpan
                                    // grows by one, so its span stretches over the new row.
                                    while (cells[r, j] == null)
                                    {
                                        r--;
                                    }
                                    cell = cells[r, j];
                                    cell.RowSpan++;
                                }
                                // Skips the other columns of a cell that spans columns, so each
                                // spanning cell is extended only once.
                                j += cell.ColSpan - 1;
                            }
                            // The new row gets as many cells as the row it displaces has grid
                            // columns, counting ColSpan. For example, with 3 columns where column
                            // 0 is covered by a cell spanning from above and two single cells sit
                            // at columns 1 and 2, that cell's RowSpan grows and the new row gets 2
                            // cells.
                            count = rows[index].TableCells.Sum(cell => cell.ColSpan);
                        }
                    }
                    PageReportModel.TableRow newRow = designer.InitializeDefaultRow(count);
                    // The new row copies the height of the selected row.
                    newRow.Height = row.Height; //set parent row height for inserting
                    rows.Insert(index, newRow);
                    designer.InitializeColumnsAndRows(false, isParentGrid);
                    designer.gridUI.Reset(true);

                    index = designer.FindRow(newRow);
                    if (index >= 0)
                    {
                        designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForRow(index) },
                            SelectionTypes.Replace);
                    }
                    // A table that is not inside a parent grid grows by the height of the row that
                    // was inserted.
                    if (!isParentGrid)
                    {
                        designer.gridUI.AdjustHeight(row.Height);
                    }
                }
                finally
                {
                    // As for column insertion, but checked on the height: if it does not fit, the
                    // transaction is not kept and the rollback message is shown.
                    bool result = designer.IsParentGrid ?
                        designer.MaximalSize.Height >= designer.ComponentHeight && designer.MinimalSize.Height <= designer.ComponentHeight :
                        designer.MaximalSize.Height >= designer.ComponentHeight;
                    designer.EndTransaction(result);

                    if (!result && uiService != null)
                    {
                        uiService.ShowMessage(CommonResources.TableOperationRollbackMessage, CommonResources.TableOperationCaption, MessageBoxButtons.OK);
                    }
                }
                return true;
            }

            /// <summary>
            /// Returns the model collection that owns the row, based on whether its parent is
            /// Details or a HeaderFooter. Null means the row cannot be placed.
            /// </summary>
            private static TableRowCollection GetParentRowCollection(PageReportModel.TableRow row)
            {
                if (row == null)
                {
                    return null;
                }
                if (row.Parent is Details)
                {
                    return (row.Parent as Details).TableRows;
                }
                if (row.Parent is HeaderFooter)
                {
                    return (row.Parent as HeaderFooter).TableRows;
                }
                return null;
            }

            /// <summary>
            /// Works like a toggle: an empty collection gets one default row, while a non-empty one
            /// loses all its rows. Both run inside one transaction.
            /// </summary>
            private void ResetCollectionRows(TableRowCollection rows)
            {
                if (designer == null || designer.ReportItem == null)
                {
                    return;
                }
                if (rows == null)
                {
                    return;
                }
                designer.StartTransaction();
                try
                {
                    if (rows.Count == 0)
                    {
                        AddRowToCollection(rows, designer.IsParentGrid);
                        return;
                    }
                    RemoveRowsFromCollection(rows, designer.IsParentGrid);
                }
                finally
                {
                    designer.EndTransaction();
                }
            }

            private void AddRowToCollection(TableRowCollection rows, bool isParentGrid)
            {
                if (rows == null)
                {
                    return;
                }
                // The row is appended at the end. Caches and the grid are rebuilt before FindRow,
                // so the new row can be found and selected.
                PageReportModel.TableRow newRow = designer.InitializeDefaultRow();
                rows.Add(newRow);
                designer.InitializeColumnsAndRows(false, isParentGrid);
                designer.gridUI.Reset(true);

                int index = designer.FindRow(newRow);
                if (index >= 0)
                {
                    designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForRow(index) },
                        SelectionTypes.Replace);
                }
                // A table that is not inside a parent grid grows by the height of the new row.
                if (!isParentGrid)
                {
                    designer.gridUI.AdjustHeight(newRow.Height);
                }
            }

            private void RemoveRowsFromCollection(TableRowCollection rows, bool isParentGrid)
            {
                if (rows == null || rows.Count == 0)
                {
                    return;
                }
                // With no table groups, the rows are removed only if several default collections
                // exist. Otherwise the call returns without changing anything.
                if (designer.ReportItem.TableGroups.Count == 0)
                {
                    if (!designer.ReportItem.HasMultipleDefaultCollections())
                    {
                        //we can't remove default collection as it is the last table group
                        return;
                    }
                }
                PageReportModel.Length totalHeight = designer.DesignerCultureService.ZeroLength;
                // The position of the first row is taken before removal, so the selection can fall
                // back to the row that moves into its place.
                int rowIndex = designer.FindRow(rows[0]); //Get the first row index in the collection
                // Rows are removed from the end so that removals never shift rows not yet visited.
                // Their heights add up to the total removed, and their cells are destroyed as
                // well.
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    PageReportModel.TableRow row = rows[i];
                    totalHeight += row.Height;
                    rows.Remove(row);
                    designer.DestroyRowCells(row);
                }
                designer.InitializeColumnsAndRows(false, isParentGrid);
                // When the removed rows were at the end of the table, the selection falls back to
                // the new last row.
                if (rowIndex >= designer.tableRows.Length)
                {
                    rowIndex = designer.tableRows.Length - 1;
                }
                designer.gridUI.Reset(true);
                designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForRow(rowIndex) },
                    SelectionTypes.Replace);
                if (!isParentGrid)
                {
                    // The table shrinks by the total height removed, passed as zero minus that
                    // total.
                    designer.gridUI.AdjustHeight(designer.DesignerCultureService.ZeroLength - totalHeight);
                }
            }

            /// <summary>
            /// Deserializes data in the clipboard and places it in the selected cell
            ///</summary>
            ///<returns>true if deserialization is successful and size check is passed; otherwise, false.</returns>
            private bool DeserializeClipboard(CellRange2 selectedCell)
            {
                // The target is looked up in a matrix of all designer rows. A null entry means the
                // position is covered by another cell's span, and nothing is pasted there.
                PageReportModel.TableCell sourceCell = GetMatrix(designer.tableRows.Select(row => row.Row).ToList(), table.TableColumns.Count)[selectedCell.FirstRow, selectedCell.FirstColumn];
                if (sourceCell == null)
                {
                    return false;
                }
                DataObjectNavigator dataObjectNavigator;
                SerializedReportItemCollection dataObject;
                // Each check in the chain must pass: a data object service exists, the clipboard
                // holds a report item, a navigator for it can be obtained, the navigator's data is
                // a SerializedReportItemCollection, and that collection holds exactly one item.
                // The assignments inside the condition keep the navigator and data for later use.
                if (DataObjectService == null || !DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(),
                    DataObjectNavigator.Category.ReportItem) ||
                    (dataObjectNavigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject())) == null ||
                    dataObjectNavigator.ObjectType != typeof(SerializedReportItemCollection) ||
                    (dataObject = dataObjectNavigator.SerializedData as SerializedReportItemCollection) == null ||
                    dataObject.Count != 1)
                {
                    return false;
                }

                IDesignerHost host = designer.GetDesignerHost();
                // The cell's current item and everything under it are destroyed, and the cell is
                // emptied, before the clipboard item is deserialized into it.
                ReportDesignHelpers.DestroyRecursively(host, selectedCell.Designer.Component as PageReportModel.ReportItem, (FixedPageDesigner)null, true);
                sourceCell.ReportItems.Clear();

                ReportItemDesigner destDesigner;
                bool tempSite = false;
                // When the cell is not sited, it borrows the table's site while Deserialize runs.
                // The site is removed again afterward, so the cell's site is the same after the
                // call as before.
                if (sourceCell.Site == null)
                {
                    sourceCell.Site = designer.ReportItem.Site;
                    tempSite = true;
                }
                PageReportModel.ReportItem item = dataObject[0].Deserialize(sourceCell, designer);
                bool result = false;
                if (item != null)
                {
                    if ((destDesigner = host.GetDesigner(item) as ReportItemDesigner) != null)
                    {
                        // The pasted item is placed at the cell's origin and becomes the selected
                        // cell's designer.
                        item.Top = item.Left = designer.DesignerCultureService.ZeroLength;
                        selectedCell.Designer = destDesigner;
                        designer.Controls.Add(destDesigner);
                        DesignSize minimalSize = destDesigner.MinimalSize;
                        PageReportModel.Length parentCellWidth,
                                               parentCellHeight;
                        destDesigner.GetParentCellSize(out parentCellWidth, out parentCellHeight);
                        // Returns true only when the pasted item's minimal size fits within its
                        // parent cell in both width and height.
                        result = minimalSize.Width <= parentCellWidth && minimalSize.Height <= parentCellHeight;
                    }
                }
                if (tempSite)
                {
                    sourceCell.Site = null;
                }
                return result;
            }

            /// <summary>Describes the rows and columns of the current cell selection.</summary>
            private sealed partial class SortedCellsSelection
            {
                /// <summary>
                /// rows and columns start as empty arrays, and they stay empty when the designer
                /// has no report item or fewer than two cells are selected.
                /// </summary>
                private readonly TableDesigner designer;
                private int[] rows;
                private int[] columns;

                /// <summary>
                /// A new instance is built from the designer's current selection on each call, so
                /// results are not cached between calls.
                /// </summary>
                public static SortedCellsSelection GetCurrent(TableDesigner designer)
                {
                    return new SortedCellsSelection(designer);
                }

                private SortedCellsSelection(TableDesigner designer)
                {
                    if (designer == null)
                    {
                        throw new ArgumentNullException("designer");
                    }
                    this.designer = designer;

                    InitializeColumnsAndRows();
                }

                /// <summary>
                /// Exposes the int[] of row indices as a non-generic ICollection.
                /// </summary>
                public ICollection Rows
                {
                    get
                    {
                        return rows;
                    }
                }

                public int[] Columns
                {
                    get
                    {
                        return columns;
                    }
                }

                private void InitializeColumnsAndRows()
                {
                    rows = new int[0];
                    columns = new int[0];
                    if (designer == null || designer.ReportItem == null)
                    {
                        return;
                    }
                    GridSelection selection = ((IGridDesigner)designer).GetSelection();
                    if (selection.Cells == null || selection.Cells.Length <= 1)
                    {
                        return;
                    }

                    // One slot for each designer row, listing the first column of every selected
                    // cell that starts in that row. Rows with no selected cell stay null.
                    IList<int>[] selectedRows = new List<int>[designer.tableRows.Length];
                    for (int i = 0; i < selection.Cells.Length; i++)
                    {
                        if (selectedRows[selection.Cells[i].FirstRow] == null)
                            selectedRows[selection.Cells[i].FirstRow] = new List<int>();
                        selectedRows[selection.Cells[i].FirstRow].Add(selection.Cells[i].FirstColumn);
                    }
                    // The per-row lists are passed to EnsureShape, which fills rows and columns
                    // from them.
                    EnsureShape(selectedRows);
                }
            }
        }
    }
}
