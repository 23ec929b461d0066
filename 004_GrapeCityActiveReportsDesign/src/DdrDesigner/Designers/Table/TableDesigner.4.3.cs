/*
 * Edits a report table's model in response to designer actions: applying border styles to a cell's
 * item, splitting merged cells, inserting columns and rows, adding or clearing the rows of a
 * section, pasting a clipboard report item into a cell, and reducing a grid selection to a
 * rectangle. Most edits run between designer.StartTransaction and EndTransaction. After a change
 * they rebuild the designer's row and column layout with InitializeColumnsAndRows, reset gridUI
 * and select the new row or column. The insert operations check the resulting size in a finally
 * block and pass the result to EndTransaction. SortedCellsSelection captures the current grid
 * selection as sorted row and column indexes, which stay empty when the selection is not a
 * contiguous block.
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
using ADD = GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Rendering.Windows;
using GrapeCity.ActiveReports.Design.DdrDesigner.Review.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.DdrViewer;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Drawing.Gdi;
using GrapeCity.ActiveReports.Resources;
using ADDRR = GrapeCity.ActiveReports.Design.DdrDesigner.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Processing.Data;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal.Drawing;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    /// <summary>
    /// The TableDesigner is a composite designer that allows you to
    /// edit the tables.
    /// </summary>
    [ToolboxItem(false)]
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Actions list of a table.
        /// </summary>
        internal sealed partial class TableActionList : ComponentActionListBase2
        {
            #region Private Methods
            #region Row/Column/Cell Operations

            #region Merge & Split Cells & Apply Styles

            /// <summary>
            /// Copies the Style of the cell's first report item, overwrites style, color and width
            /// on each side named in flags, then assigns the whole copy back through the given
            /// PropertyDescriptor rather than changing the original object. Every chosen side gets
            /// the same style, color and width. The cell must hold at least one report item, or
            /// indexing [0] throws.
            /// </summary>
            private static void ApplyStylesToCell(TableCell cell, BorderFlags flags, IVectorGraphicStyle style, string width, PropertyDescriptor property)
            {
                // With no sides chosen, nothing is cloned and SetValue is not called.
                if (flags == BorderFlags.None)
                    return;

                // get cell's style. should be as style of any its child component but not parent report item
                Style reportStyle = (DesignerUtilities.Clone(cell.ReportItems[0].Style) as Style);

                // Each side is tested separately, so a combined value such as Top|Left updates
                // exactly those two sides and leaves Bottom and Right as they were.
                if ((flags & BorderFlags.Top) == BorderFlags.Top)
                {
                    reportStyle.BorderStyle.Top = ExpressionInfo.FromString(style.Style);
                    reportStyle.BorderColor.Top = ExpressionInfo.FromString(style.Color);
                    reportStyle.BorderWidth.Top = ExpressionInfo.FromString(width);
                }
                if ((flags & BorderFlags.Bottom) == BorderFlags.Bottom)
                {
                    reportStyle.BorderStyle.Bottom = ExpressionInfo.FromString(style.Style);
                    reportStyle.BorderColor.Bottom = ExpressionInfo.FromString(style.Color);
                    reportStyle.BorderWidth.Bottom = ExpressionInfo.FromString(width);
                }
                if ((flags & BorderFlags.Left) == BorderFlags.Left)
                {
                    reportStyle.BorderStyle.Left = ExpressionInfo.FromString(style.Style);
                    reportStyle.BorderColor.Left = ExpressionInfo.FromString(style.Color);
                    reportStyle.BorderWidth.Left = ExpressionInfo.FromString(width);
                }
                if ((flags & BorderFlags.Right) == BorderFlags.Right)
                {
                    reportStyle.BorderStyle.Right = ExpressionInfo.FromString(style.Style);
                    reportStyle.BorderColor.Right = ExpressionInfo.FromString(style.Color);
                    reportStyle.BorderWidth.Right = ExpressionInfo.FromString(width);
                }

                // The modified copy becomes the item's style only here, so the earlier assignments
                // have no effect if this call is skipped.
                property.SetValue(cell.ReportItems[0], reportStyle);
            }

            /// <summary>
            /// Resets the selection's top-left cell to a 1x1 span and fills every other position of
            /// the selection rectangle with a clone of it. It then rebuilds each affected row's
            /// TableCells from the matrix. The kept cell's item and each single-item clone's item
            /// are added to splittedItems. Example: a 2x2 merged cell at row 1, column 0, selected
            /// as rows 1–2 and columns 0–1, keeps its place at (1,0) and gets clones at (1,1),
            /// (2,0) and (2,1).
            /// </summary>
            private void SplitCell(GridCell cellSelection, ICollection<ReportItem> splittedItems)
            {
                // The matrix starts at row 0 so its indexes match the selection's grid row numbers
                // directly, including cells that span down from rows above.
                var rows = GetRows(0, cellSelection.LastRow);
                TableCell[,] table = GetMatrix(rows, this.table.TableColumns.Count);

                PageReportModel.TableRow firstRow = designer.tableRows[cellSelection.FirstRow].Row;
                TableCell from = table[cellSelection.FirstRow, cellSelection.FirstColumn];
                from.ColSpan = 1;
                from.RowSpan = 1;
                splittedItems.Add(from.ReportItems[0]);

                for (int row = cellSelection.FirstRow; row <= cellSelection.LastRow; row++)
                {
                    var rowRow = designer.tableRows[row].Row;
                    for (int column = cellSelection.FirstColumn; column <= cellSelection.LastColumn; column++)
                    {
                        // Skips only the top-left position, which keeps the original cell; that
                        // position is identified by its model row object together with the first
                        // column.
                        if ((rowRow != firstRow) || (column != cellSelection.FirstColumn))
                        {
                            // The spans of `from` are already reset to 1 at this point, so each
                            // clone is taken from the reset cell.
                            TableCell clonedCell = designer.CloneCell(from);
                            if (clonedCell.ReportItems.Count == 1)
                                splittedItems.Add(clonedCell.ReportItems[0]);
                            table[row, column] = clonedCell;
                        }
                    }
                }
                // TableCells of a row holds only the cells that start in that row. The list is
                // therefore cleared and refilled left to right from the matrix, skipping null
                // positions, so that each new clone lands in column order.
                for (int row = cellSelection.FirstRow; row <= cellSelection.LastRow; row++)
                {
                    PageReportModel.TableRow tableRow = designer.tableRows[row].Row;
                    tableRow.TableCells.Clear();
                    for (int column = 0; column < this.table.TableColumns.Count; column++)
                    {
                        TableCell cell = table[row, column];
                        if (cell != null)
                            tableRow.TableCells.Add(cell);
                    }
                }
            }
            #endregion Merge & Split Cells

            #region Insert/Delete Rows/Columns

            /// <summary>
            /// Inserts count new columns, each as wide as the primary selected TableColumn, before
            /// or after it, then selects the first column it created. It returns false when there
            /// is no designer, when count is not positive or when the selection is not a column.
            /// Once the size check has run, it returns true even if that check fails. Because the
            /// early return sits inside try, the finally block still ends the transaction.
            /// </summary>
            private bool InsertColumns(bool after, int count)
            {
                if ((designer == null) || (designer.ReportItem == null))
                    return false;

                if (count <= 0)
                    return false;

                IUIService uiService = (IUIService)designer.GetDesignerHost().GetService(typeof(IUIService));
                designer.StartTransaction();
                try
                {
                    bool isParentGrid = designer.IsParentGrid;
                    TableColumn tableColumn = designer.SelectionService.PrimarySelection as TableColumn;
                    if (tableColumn == null)
                        return false;

                    // A negative Index is treated as column 0.
                    int column = tableColumn.Index;
                    if (column < 0)
                        column = 0;

                    PageReportModel.TableColumn inserted = null;
                    // Example with the selected column at index 2: with after=true the index
                    // becomes 3 and then 4. With after=false both inserts go to index 2, so the
                    // first created column is pushed to 3; FindColumn below locates it wherever it
                    // ended up.
                    for (int i = 0; i < count; i++)
                    {
                        if (after)
                            column++;

                        PageReportModel.TableColumn tableColumn_ = new PageReportModel.TableColumn();
                        if (i == 0)
                            inserted = tableColumn_;

                        tableColumn_.Width = tableColumn.Width;
                        designer.InsertColumn(column, tableColumn_);
                        // The layout is rebuilt and the grid reset after every single insertion,
                        // not once at the end. Note that isParentGrid goes in the first argument
                        // here, whereas the row operations pass it second.
                        designer.InitializeColumnsAndRows(isParentGrid, false);
                        designer.gridUI.Reset(true);
                        // Outside a parent grid, the grid is widened by one column width for each
                        // inserted column.
                        if (!isParentGrid)
                            designer.gridUI.AdjustWidth(tableColumn.Width);
                    }

                    column = designer.FindColumn(inserted);
                    if (column >= 0)
                        designer.SelectionService.SetSelectedComponents(new object[] { ((IGridAdapter)designer).GetComponentForColumn(column) }, SelectionTypes.Replace);
                }
                finally
                {
                    // parent grid should be checked in a different way
                    bool isDesignerSizeValid = (designer.IsParentGrid ?
                        (designer.MaximalSize.Width >= designer.ComponentWidth) && (designer.MinimalSize.Width <= designer.ComponentWidth) :
                        (designer.MaximalSize.Width >= designer.ComponentWidth)
                        );
                    // For a table inside a parent grid, the new width must lie between MinimalSize
                    // and MaximalSize; otherwise only the maximum is checked. When the check
                    // fails, the result goes to EndTransaction and, if a UI service exists, the
                    // rollback message is shown.
                    designer.EndTransaction(isDesignerSizeValid);
                    if (!isDesignerSizeValid && uiService != null)
                        uiService.ShowMessage(CommonResources.TableOperationRollbackMessage, CommonResources.TableOperationCaption, MessageBoxButtons.OK);
                }
                return true;
            }

            /// <summary>
            /// Inserts one row above or below the selected TableRow, inside that row's own Details
            /// or HeaderFooter collection. The new row copies the selected row's height and is then
            /// selected. It returns false when there is no designer, no selected row or no
            /// recognised parent collection. The last case is detected inside try, so the
            /// transaction is still ended with a size check.
            /// </summary>
            private bool InsertRow(bool after)
            {
                if ((designer == null) || (designer.ReportItem == null))
                    return false;

                TableRow tableRow = designer.SelectionService.PrimarySelection as TableRow;
                if ((tableRow == null) || (tableRow.Row == null))
                    return false;

                IUIService uiService = (IUIService)designer.GetDesignerHost().GetService(typeof(IUIService));
                designer.StartTransaction();
                try
                {
                    bool isParentGrid = designer.IsParentGrid;
                    TableRowCollection rowsCollection = GetParentRowCollection(tableRow.Row);
                    if (rowsCollection == null)
                        return false;

                    int row = rowsCollection.IndexOf(tableRow.Row);
                    if (after) row++;

                    int cellsCount = table.TableColumns.Count;
                    // At either edge of the collection no row span can cross the insertion point.
                    // Inside it, a row that starts fewer cells than there are columns has
                    // positions covered by spans from above.
                    if ((row != 0) && (row != rowsCollection.Count) && (rowsCollection[row].TableCells.Count != table.TableColumns.Count))
                    {
                        // Example with 3 columns: row 0 holds A (RowSpan 2), B and C, and row 1
                        // holds D and E. Inserting at index 1 finds matrix[1,0] null, walks up to
                        // A and raises its RowSpan to 3. D and E are non-null, so cellsCount
                        // becomes 2 and the new row gets cells only for columns 1 and 2.
                        TableCell[,] originalMatrix = GetMatrix(rowsCollection, table.TableColumns.Count);
                        for (int i = 0; i < table.TableColumns.Count; i++)
                        {
                            var cell = originalMatrix[row, i];
                            int backRow = row;
                            if (cell == null)
                            {
                                // Walks upward in the same column to the cell whose row span
                                // covers this position. This requires some row above to own that
                                // position.
                                while (originalMatrix[backRow, i] == null)
                                    backRow--;
                                cell = originalMatrix[backRow, i];
                                cell.RowSpan++;
                            }
                            // Skips the remaining columns covered by this cell's ColSpan, so a
                            // wide spanning cell is extended only once.
                            i = i + cell.ColSpan - 1;
                        }
                        cellsCount = rowsCollection[row].TableCells.Sum(n => n.ColSpan);
                    }
                    // cellsCount is the full column count unless the spans above reduced it to the
                    // columns still open in that row.
                    var inserted = designer.InitializeDefaultRow(cellsCount);
                    inserted.Height = tableRow.Height;
                    rowsCollection.Insert(row, inserted);

                    designer.InitializeColumnsAndRows(false, isParentGrid);
                    designer.gridUI.Reset(true);

                    row = designer.FindRow(inserted);
                    if (row >= 0)
                        designer.SelectionService.SetSelectedComponents(new object[] { ((IGridAdapter)designer).GetComponentForRow(row) }, SelectionTypes.Replace);

                    // Outside a parent grid, the grid grows by the height of the copied row.
                    if (!isParentGrid)
                        designer.gridUI.AdjustHeight(tableRow.Height);
                }
                finally
                {
                    // parent grid should be checked in a different way
                    bool isDesignerSizeValid = (designer.IsParentGrid ?
                        (designer.MaximalSize.Height >= designer.ComponentHeight) && (designer.MinimalSize.Height <= designer.ComponentHeight) :
                        (designer.MaximalSize.Height >= designer.ComponentHeight)
                        );
                    // Same size rule as for columns, applied to height: a parent grid requires the
                    // height to lie between the minimum and maximum, other tables only need the
                    // maximum.
                    designer.EndTransaction(isDesignerSizeValid);
                    if (!isDesignerSizeValid && uiService != null)
                        uiService.ShowMessage(CommonResources.TableOperationRollbackMessage, CommonResources.TableOperationCaption, MessageBoxButtons.OK);
                }
                return true;
            }

            /// <summary>
            /// Only rows whose Parent is Details or HeaderFooter have a collection here; for any
            /// other parent or a null row, the result is null.
            /// </summary>
            private static TableRowCollection GetParentRowCollection(PageReportModel.TableRow pTableRow)
            {
                if (pTableRow == null)
                    return null;

                // find desired row collection
                if (pTableRow.Parent is Details)
                    return (pTableRow.Parent as Details).TableRows;
                else if (pTableRow.Parent is HeaderFooter)
                    return (pTableRow.Parent as HeaderFooter).TableRows;
                else
                    return null;
            }

            /// <summary>
            /// Toggles a section within one transaction: an empty row collection gets one default
            /// row, and a non-empty one has all its rows removed.
            /// </summary>
            private void ResetCollectionRows(TableRowCollection pTableRows)
            {
                if ((designer == null) || (designer.ReportItem == null))
                    return;

                if (pTableRows == null)
                    return;

                designer.StartTransaction();
                try
                {
                    if (pTableRows.Count == 0)
                        AddRowToCollection(pTableRows, designer.IsParentGrid);
                    else
                        RemoveRowsFromCollection(pTableRows, designer.IsParentGrid);
                }
                finally
                {
                    designer.EndTransaction();
                }
            }

            /// <summary>
            /// Appends a default row, rebuilds the layout, selects the new row and, outside a
            /// parent grid, grows the grid by that row's height.
            /// </summary>
            private void AddRowToCollection(TableRowCollection pTableRows, bool pIsParentGrid)
            {
                if (pTableRows == null)
                    return;

                var tableRow = designer.InitializeDefaultRow();
                pTableRows.Add(tableRow);
                designer.InitializeColumnsAndRows(false, pIsParentGrid);
                designer.gridUI.Reset(true);

                // select new row
                var row = designer.FindRow(tableRow);
                if (row >= 0)
                    designer.SelectionService.SetSelectedComponents(new object[] { ((IGridAdapter)designer).GetComponentForRow(row) }, SelectionTypes.Replace);

                if (!pIsParentGrid)
                    designer.gridUI.AdjustHeight(tableRow.Height);
            }

            /// <summary>
            /// Removes every row of the collection, destroys their cells, then selects the row now
            /// at the position of the former first row and shrinks the grid by the total removed
            /// height.
            /// </summary>
            private void RemoveRowsFromCollection(TableRowCollection pTableRows, bool pIsParentGrid)
            {
                if ((pTableRows == null) || (pTableRows.Count == 0))
                    return;

                // don't delete the row if the table doesn't contain any grouping or default collection.
                if (designer.ReportItem.TableGroups.Count == 0)
                {
                    // With no TableGroups, removal goes ahead only when
                    // HasMultipleDefaultCollections is true; otherwise the rows stay untouched.
                    if (!designer.ReportItem.HasMultipleDefaultCollections())
                        return;
                }

                Length totalHeight = designer.DesignerCultureService.ZeroLength;
                // The grid index of the first row is taken before removal, so the selection can
                // stay at the same place afterwards.
                var row = designer.FindRow(pTableRows[0]);
                // Iterating from the end means removing an item never shifts the indexes still to
                // be visited.
                for (int i = pTableRows.Count - 1; i >= 0; i--)
                {
                    PageReportModel.TableRow tableRow = pTableRows[i];
                    totalHeight += tableRow.Height;
                    pTableRows.Remove(tableRow);
                    designer.DestroyRowCells(tableRow);
                }
                designer.InitializeColumnsAndRows(false, pIsParentGrid);
                // Example: with 5 grid rows and the last 2 removed starting at index 3, 3 rows
                // remain, so index 3 is clamped to 2.
                if (row >= designer.tableRows.Length)
                    row = designer.tableRows.Length - 1;
                designer.gridUI.Reset(true);
                designer.SelectionService.SetSelectedComponents(new object[] { ((IGridAdapter)designer).GetComponentForRow(row) }, SelectionTypes.Replace);
                if (!pIsParentGrid)
                    designer.gridUI.AdjustHeight(designer.DesignerCultureService.ZeroLength - totalHeight);
            }
            #endregion Insert/Delete Rows/Columns

            #region Cut/Paste Cell

            /// <summary>
            /// Pastes the clipboard into one grid cell. It needs exactly one serialized report item
            /// in the ReportItem category. The cell's current item and its designers are destroyed,
            /// and the new item is deserialized into the TableCell at position zero and hosted by
            /// the table designer. The method returns true only when the new item's MinimalSize
            /// fits the values reported by GetParentCellSize. A false result after the clearing
            /// step still leaves the old content removed.
            /// </summary>
            private bool DeserializeClipboard(GridCell targetCell)
            {
                // The cell is looked up in a matrix built from all designer rows. A null entry
                // means the position is covered by another cell's span, so nothing is pasted.
                TableCell targetTableCell = GetMatrix(this.designer.tableRows.Select((n) => n.Row).ToList(), this.table.TableColumns.Count)[targetCell.FirstRow, targetCell.FirstColumn];
                if (targetTableCell == null)
                    return false;

                DataObjectNavigator navigator;
                SerializedReportItemCollection serializedData;
                if (
                    this.DataObjectService == null ||
                    !this.DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem) ||
                    (navigator = this.DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject())) == null ||
                    navigator.ObjectType != typeof(SerializedReportItemCollection) || // only one table allowed to paste into one cell
                    (serializedData = navigator.SerializedData as SerializedReportItemCollection) == null ||
                    serializedData.Count != 1
                )
                    return false;

                var host = designer.GetDesignerHost();
                DesignerUtilities.DestroyRecursively(host, targetCell.Designer.Component as ReportItem, (FixedPageDesigner)null, true);

                targetTableCell.ReportItems.Clear();
                // when the Site is null (occurs when inserting a new table) this flag will block Site setting otherwise, when the Site already exists, it is required to set it (to Site = null after)
                bool targetReportItemSiteDoesntExist = false;
                // Deserialization needs a site. A cell without one borrows the table's Site for
                // the call and gets null back afterwards, while a cell that already has a site
                // keeps it.
                if (targetTableCell.Site == null)
                {
                    targetTableCell.Site = designer.ReportItem.Site;
                    targetReportItemSiteDoesntExist = true;
                }
                var ri = serializedData[0].Deserialize(targetTableCell, this.designer);

                ReportItemDesigner subDesigner;
                var result = false;
                if (ri != null && ((subDesigner = host.GetDesigner(ri) as ReportItemDesigner) != null))
                {
                    // The pasted item is placed at the cell's origin whatever position it had when
                    // copied.
                    ri.Top = ri.Left = designer.DesignerCultureService.ZeroLength;
                    targetCell.Designer = subDesigner;
                    this.designer.Controls.Add(subDesigner);

                    var size = subDesigner.MinimalSize;
                    subDesigner.GetParentCellSize(out var h, out var w);
                    // The first value from GetParentCellSize is compared with Width and the second
                    // with Height, in that order.
                    result = size.Width <= h && size.Height <= w;
                }
                if (targetReportItemSiteDoesntExist)
                    targetTableCell.Site = null;
                return result;
            }

            /// <summary>
            /// Maps a grid row index to its model row through the designer's flattened tableRows,
            /// which covers rows from all sections.
            /// </summary>
            private PageReportModel.TableRow GetTableRow(int row)
            {
                return this.designer.tableRows[row].Row;
            }

            private PageReportModel.TableColumn GetTableColumn(int column)
            {
                // Columns are indexed directly, because a column belongs to the whole table rather
                // than to a section.
                return this.designer.ReportItem.TableColumns[column];
            }

            private ax<TableSection, int> GetFirstRowSectionKey(GridCell cell)
            {
                // Builds a key from the TableSection and GroupNumber of the cell's first row, so
                // cells from the same section and group get equal keys.
                var tableRow = this.designer.tableRows[cell.FirstRow];
                return new ax<TableSection, int>(tableRow.TableSection, tableRow.GroupNumber);
            }

            private ax<TableSection, int> GetFirstRowGroupKey(GridCell cell)
            {
                // Builds the same key, from the same TableSection and GroupNumber, as
                // GetFirstRowSectionKey.
                var tableRow = this.designer.tableRows[cell.FirstRow];
                return new ax<TableSection, int>(tableRow.TableSection, tableRow.GroupNumber);
            }
            #endregion Cut/Paste Cell

            #endregion Row/Column/Cell Operations
            #endregion Private Methods

            private sealed partial class SortedCellsSelection
            {
                /// <summary>
                /// Builds a new snapshot on every call; nothing is cached between calls.
                /// </summary>
                public static SortedCellsSelection GetCurrent(TableDesigner table)
                {
                    return new SortedCellsSelection(table);
                }

                private SortedCellsSelection(TableDesigner pTableDesigner)
                {
                    if (pTableDesigner == null)
                        throw new ArgumentNullException("designer");

                    this.designer = pTableDesigner;
                    // Rows and columns are computed once here, so the object does not follow later
                    // changes to the selection.
                    InitializeColumnsAndRows();
                }

                /// <summary>
                /// Gets array of indexes of rows in selection
                /// </summary>
                public ICollection Rows
                {
                    get
                    {
                        // Holds grid row indexes in ascending order, or none when the selection is
                        // not a valid block.
                        return this.rows;
                    }
                }

                /// <summary>
                /// Gets array of indexes of columns in selection
                /// </summary>
                public int[] Columns
                {
                    get
                    {
                        // Holds column indexes sorted ascending, or none when they are not
                        // contiguous or differ between rows.
                        return this.columns;
                    }
                }

                private void InitializeColumnsAndRows()
                {
                    // Both arrays start empty, so every early return below leaves an empty result.
                    this.rows = new int[0];
                    this.columns = new int[0];
                    if ((this.designer == null) || (this.designer.ReportItem == null))
                        return;

                    GridSelection selection = ((IGridAdapter)this.designer).GetSelection();
                    // A single selected cell is not treated as a multi-cell selection.
                    if ((selection.Cells == null) || (selection.Cells.Length <= 1))
                        return;

                    // Groups, by grid row, the first column of each selected cell, in the order
                    // the selection lists them.
                    IList<int>[] map = new List<int>[this.designer.tableRows.Length];
                    for (var i = 0; i < selection.Cells.Length; i++)
                    {
                        if (map[selection.Cells[i].FirstRow] == null)
                            map[selection.Cells[i].FirstRow] = new List<int>();
                        map[selection.Cells[i].FirstRow].Add(selection.Cells[i].FirstColumn);
                    }

                    EnsureShape(map);
                }

                /// <summary>
                /// The first non-empty row fixes the column list. Every later non-empty row must
                /// list the same columns in the same order, or the method returns with both arrays
                /// empty. The rows themselves need not be adjacent. The sorted columns must then
                /// join up, each column plus its span reaching the next one. Span is the cell's
                /// ColSpan only when one row is selected, and 1 otherwise.
                /// </summary>
                private void EnsureShape(IList<IList<int>> map)
                {
                    var rows = new List<int>();
                    var columns = new List<int>();
                    for (var index = 0; index < map.Count; index++)
                    {
                        var item = map[index];
                        if (item == null || item.Count == 0)
                            continue;

                        if (rows.Count > 0)
                        {
                            if (item.Count != columns.Count)
                                return;

                            for (var col = 0; col < item.Count; col++)
                            {
                                if (!item[col].Equals(columns[col]))
                                    return;
                            }
                        }
                        else
                        {
                            for (var col = 0; col < item.Count; col++)
                                columns.Add(item[col]);
                        }
                        rows.Add(index);
                    }

                    this.columns = columns.ToArray();
                    Array.Sort(this.columns);
                    var span = 1;
                    for (var i = 0; i < this.columns.Length - 1; i++)
                    {
                        // Example with one row: cells at columns 0 and 2, where column 0 has
                        // ColSpan 2, pass because 0+2 equals 2. With two such rows, span is 1 and
                        // 0+1 is not 2, so the selection is rejected.
                        if (rows.Count == 1)
                            span = TableDesigner.GetTableCell((this.designer.tableRows[rows[0]].Row).TableCells, this.columns[i]).ColSpan;
                        if (this.columns[i] + span != this.columns[i + 1])
                        {
                            // Returning here also leaves rows empty, because rows is assigned only
                            // after the check passes.
                            this.columns = new int[0];
                            return;
                        }
                    }
                    this.rows = rows.ToArray();
                }
            }
        }
    }
}
