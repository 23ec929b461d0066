/*
 * Keeps the designer-side components of a table in step with its report model: it builds default
 * rows, finds the cell that covers a column, makes unique group names, deletes groups, evens out
 * row heights and column widths, and rebuilds column, row and cell components.
 * InitializeColumnsAndRows is the central rebuild. It destroys the old column components, can
 * rescale widths, and recreates one component per model column. It then lays out rows as header,
 * group headers from outer to inner, details, group footers from inner to outer, and footer.
 * Methods that change the model call it and then reset gridUI, so the grid UI redraws from the
 * rebuilt components.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ReportItemProcessor;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Utility;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.TableMerge;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Document;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.SkittlesProperties;
using GrapeCity.ActiveReports.Design.TableToolsUI;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        #region Methods

        /// <summary>
        /// Builds a row with one default cell per model column, so the new row lines up with the
        /// table's current column count.
        /// </summary>
        private PageReportModel.TableRow InitializeDefaultRow()
        {
            PageReportModel.TableRow tableRow = CreateDefaultRow();
            for (int index = 0; index < ReportItem.TableColumns.Count; index++)
            {
                TableCell tableCell = CreateDefaultCell();
                tableRow.TableCells.Add(tableCell);
            }

            return tableRow;
        }

        /// <summary>
        /// Same as the overload above, except the caller supplies the cell count instead of it
        /// coming from the model's columns.
        /// </summary>
        private PageReportModel.TableRow InitializeDefaultRow(int width)
        {
            PageReportModel.TableRow tableRow = CreateDefaultRow();
            for (int index = 0; index < width; index++)
            {
                TableCell tableCell = CreateDefaultCell();
                tableRow.TableCells.Add(tableCell);
            }

            return tableRow;
        }

        /// <summary>
        /// Walks the cells while adding up ColSpan to get each cell's starting column, and returns
        /// the cell whose span covers colIndex. For spans 2, 1, 3 and colIndex 4, the cells start
        /// at 0, 2 and 3, so the third cell is returned. It returns null when colIndex is past the
        /// total span.
        /// </summary>
        private static TableCell? GetTableCell(TableCellCollection tableCells, int colIndex)
        {
            int col = 0;
            for (int i = 0; i < tableCells.Count; i++)
            {
                if ((colIndex == col && tableCells[i].ColSpan == 1) ||
                    (colIndex >= col && colIndex < tableCells[i].ColSpan + col))
                {
                    return tableCells[i];
                }

                col += tableCells[i].ColSpan;
            }

            return null;
        }

        /// <summary>
        /// Looks only at the leading cells that lie in grid row 0 and stops at the first cell
        /// outside it. It returns the index of the header cell that starts in the same column as
        /// cell, or -1 when there is none.
        /// </summary>
        private int GetHeaderCellIndex(GridCell cell)
        {
            if (cell == null || cells == null)
                return -1;

            for (int i = 0; i < cells.Count && cells[i].FirstRow == 0; i++)
            {
                if (cells[i].FirstColumn == cell.FirstColumn)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Starts the suffix at the group count plus one and counts up until the name is free. For
        /// a table named Table1 with two groups, where Table1_Group3 is already taken, it returns
        /// Table1_Group4.
        /// </summary>
        private string GetDefaultTableGroupName()
        {
            bool isValid = false;
            string name = string.Empty;
            int i = ReportItem.TableGroups.Count + 1;
            while (!isValid)
            {
                name = string.Format("{0}_Group{1}", ReportItem.Name, i);
                i++;
                isValid = ValidateGroupName(name);
            }

            return name;
        }

        /// <summary>
        /// A name is valid only if it differs from every table group's grouping name and from the
        /// details grouping name. The string comparison is exact and case-sensitive.
        /// </summary>
        private bool ValidateGroupName(string name)
        {
            foreach (var tableGroup in ReportItem.TableGroups)
            {
                if (tableGroup.Grouping.Name == name)
                    return false;
            }

            if (ReportItem.Details != null && ReportItem.Details.Grouping.Name == name)
                return false;

            return true;
        }

        public void Reset()
        {
            gridUI.Reset(false);
        }

        /// <summary>
        /// The new selected index is worked out before anything is removed, because that
        /// calculation needs the original group count.
        /// </summary>
        internal void DeleteGroups(int[] indexList)
        {
            SelectedGroupIndex = GetSelectedGroupIndexAfterDelete(ReportItem.TableGroups.Count, SelectedGroupIndex, indexList);

            // Indices are mapped to TableGroup objects before any removal happens, so removing one
            // group does not shift the indices still to be handled; out-of-range indices are
            // ignored.
            var groups = new List<TableGroup>();
            foreach (var i in indexList)
            {
                if (i >= 0 && i < ReportItem.TableGroups.Count)
                    groups.Add(ReportItem.TableGroups[i]);
            }
            // Adds up the height of every group removed, so the grid can shrink by that amount
            // after the rebuild.
            var removedHeight = DesignerCultureService.ZeroLength;
            // keep the last group if all groups are to be removed and the table has no default collection
            if (!ReportItem.HasDefaultCollection() && groups.Count == ReportItem.TableGroups.Count)
                groups.RemoveAt(groups.Count - 1);
            foreach (TableGroup tableGroup in groups)
            {
                removedHeight += GetGroupHeight(tableGroup);
                ReportItem.TableGroups.Remove(tableGroup);

                // Destroys the cell designers of the removed group's header and footer rows,
                // working from the last row to the first.
                if (tableGroup.Header != null)
                {
                    for (var i = tableGroup.Header.TableRows.Count - 1; i >= 0; i--)
                    {
                        DestroyRowCells(tableGroup.Header.TableRows[i]);
                    }
                }

                if (tableGroup.Footer != null)
                {
                    for (var i = tableGroup.Footer.TableRows.Count - 1; i >= 0; i--)
                    {
                        DestroyRowCells(tableGroup.Footer.TableRows[i]);
                    }
                }
            }
            // Rebuilds the components from the model, resets the grid, selects the component for
            // row 0 and shrinks the grid by the removed height.
            InitializeColumnsAndRows();
            gridUI.Reset(true);
            SelectionService.SetSelectedComponents(new object[] { ((IGridAdapter)this).GetComponentForRow(0) }, SelectionTypes.Replace);

            gridUI.AdjustHeight(DesignerCultureService.ZeroLength - removedHeight);
        }

        /// <summary>
        /// Each valid deleted index below the selection moves the selection up by one, and the
        /// result is clamped to the last remaining group. With 5 groups, selected 3 and deleting
        /// [1, 4], the result is min(2, 2) = 2. Deleting only [3] gives min(3, 3) = 3, so the next
        /// group takes the selected slot. Deleting all 5 gives -1.
        /// </summary>
        internal static int GetSelectedGroupIndexAfterDelete(int groupCount, int selectedGroupIndex, IEnumerable<int> indexList)
        {
            var afterDeleteCount = groupCount;
            var currentIndex = selectedGroupIndex;
            foreach (var i in indexList)
            {
                if (i < 0 || i >= groupCount)
                    continue;
                if (i < selectedGroupIndex)
                    currentIndex--;
                afterDeleteCount--;
            }

            currentIndex = Math.Min(currentIndex, afterDeleteCount - 1);

            return currentIndex;
        }

        /// <summary>
        /// The using scope is given EndTransaction as its callback, closing the transaction that
        /// StartTransaction opens just before it.
        /// </summary>
        private void DistributeRowsEvenly(ReadOnlyCollection<PageReportModel.TableRow> rows)
        {
            StartTransaction();
            using (new DesignerTransactionScope<TableDesigner>(d => d.EndTransaction(), this))
            {
                // Averages the heights in twips, then gives each row that average in its own
                // original unit. For example, 360 and 720 twips both become 540 twips.
                float newHeight = rows.Average(r => r.Height.ToTwips());
                foreach (var row in rows)
                {
                    row.Height = Length.FromTwips(newHeight, row.Height.OriginalUnit);
                }

                // After heights change, the components, cached sizes and grid are refreshed so the
                // display matches the model.
                InitializeColumnsAndRows();
                UpdateGridAdapter(true);
                gridUI.Reset(true);
            }
        }

        /// <summary>
        /// Works like DistributeRowsEvenly, but averages column widths and runs inside its own
        /// transaction scope.
        /// </summary>
        private void DistributeColumnsEvenly(ReadOnlyCollection<PageReportModel.TableColumn> columns)
        {
            StartTransaction();
            using (new DesignerTransactionScope<TableDesigner>(d => d.EndTransaction(), this))
            {
                float newWidth = columns.Average(r => r.Width.ToTwips());
                foreach (var col in columns)
                {
                    col.Width = Length.FromTwips(newWidth, col.Width.OriginalUnit);
                }

                InitializeColumnsAndRows();
                UpdateGridAdapter(true);
                gridUI.Reset(true);
            }
        }

        #endregion

        #region IGridAdapter implementation

        /// <summary>
        /// Exposes the grid manager only through the explicit interface implementation.
        /// </summary>
        TableGridManager IGridAdapter.GridUI
        {
            get { return gridUI; }
        }

        #endregion

        #region Table Adapter
        /// <summary>
        /// Rebuilds the components and, when a notification service exists, raises a
        /// components-changed notification with empty arguments.
        /// </summary>
        private void InitializeGridAdapter()
        {
            InitializeColumnsAndRows();
            if (notificationService != null)
                notificationService.OnComponentsChanged(this, notificationService.EmptyComponentChangedEventArgs);
        }

        /// <summary>
        /// resize rescales the column widths to the component width, and resizeRows rescales the
        /// row heights to the component height, before the rebuild.
        /// </summary>
        private void InitializeColumnsAndRows(bool resize = false, bool resizeRows = false)
        {
            InitializeColumns(resize);
            InitializeRowsAndCells(resizeRows);
        }

        /// <summary>
        /// The old column components are destroyed first so that the host does not keep stale ones.
        /// Resizing runs before _columnWidths is filled, so the cache holds the rescaled widths.
        /// </summary>
        private void InitializeColumns(bool resize = false)
        {
            DestroyColumns();
            if (resize)
                ResizeColumns();
            tableColumns = new TableColumn[ReportItem.TableColumns.Count];
            _columnWidths = new List<Length>();
            for (var i = 0; i < ReportItem.TableColumns.Count; i++)
            {
                _columnWidths.Add(ReportItem.TableColumns[i].Width);
                tableColumns[i] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
                tableColumns[i].Initialize(ReportItem, ReportItem.TableColumns[i]);
            }
        }

        private void DestroyColumns()
        {
            if (tableColumns != null)
            {
                foreach (TableColumn tableColumn in tableColumns)
                {
                    GetDesignerHost().DestroyComponent(tableColumn);
                }
            }
        }

        /// <summary>
        /// tableRows is sized from GetNumberOfRows before it is filled. Group index i + 1 is passed
        /// as the level for group headers and footers, and footers go in reverse order so the
        /// groups nest inside one another.
        /// </summary>
        private void InitializeRowsAndCells(bool resize = false)
        {
            _rowHeights = new List<Length>();
            cells = new TableCells(this);
            DestroyRows();
            tableRows = new TableRow[GetNumberOfRows()];
            if (resize)
                ResizeRows();

            InitRowsAndCells(ReportItem.Header.TableRows, TableSection.Header);
            for (int i = 0; i < ReportItem.TableGroups.Count; i++)
                InitRowsAndCells(ReportItem.TableGroups[i].Header?.TableRows, TableSection.Header, ReportItem.TableGroups[i].Grouping, i + 1);
            if (ReportItem.Details != null)
                InitRowsAndCells(ReportItem.Details.TableRows, TableSection.Details, ReportItem.Details.Grouping);
            for (int i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
                InitRowsAndCells(ReportItem.TableGroups[i].Footer?.TableRows, TableSection.Footer, ReportItem.TableGroups[i].Grouping, i + 1);
            InitRowsAndCells(ReportItem.Footer.TableRows, TableSection.Footer);
        }

        /// <summary>
        /// Scales every row in proportion so that the total equals ComponentHeight. For example,
        /// rows of 300 and 900 twips in a 2400-twip component become 600 and 1800 twips.
        /// </summary>
        private void ResizeRows()
        {
            var rows = CollectRows();
            var rowsHeightTwips = rows.Sum(TableRow => TableRow.Height.ToTwips());
            foreach (PageReportModel.TableRow tableRow in rows)
            {
                tableRow.Height = Length.FromTwips(tableRow.Height.ToTwips() / rowsHeightTwips * ComponentHeight.ToTwips(), tableRow.Height.OriginalUnit);
            }
        }

        /// <summary>
        /// Scales the column widths in proportion so that their sum equals ComponentWidth, keeping
        /// each width in its original unit.
        /// </summary>
        private void ResizeColumns()
        {
            var columns = ReportItem.TableColumns.OfType<PageReportModel.TableColumn>().ToArray();
            var tableWidthTwips = columns.Sum(tableColumn => tableColumn.Width.ToTwips());
            foreach (var col in columns)
            {
                col.Width = Length.FromTwips(col.Width.ToTwips() / tableWidthTwips * ComponentWidth.ToTwips(), col.Width.OriginalUnit);
            }
        }

        /// <summary>
        /// Returns the model rows in the same order that InitializeRowsAndCells lays them out,
        /// skipping groups that have no header or no footer.
        /// </summary>
        private List<PageReportModel.TableRow> CollectRows()
        {
            var rows = new List<PageReportModel.TableRow>();
            rows.AddRange(ReportItem.Header.TableRows);
            for (var i = 0; i < ReportItem.TableGroups.Count; i++)
            {
                if (ReportItem.TableGroups[i].Header != null)
                    rows.AddRange(ReportItem.TableGroups[i].Header.TableRows);
            }
            if (ReportItem.Details != null)
                rows.AddRange(ReportItem.Details.TableRows);
            for (var i = ReportItem.TableGroups.Count - 1; i >= 0; i--)
            {
                if (ReportItem.TableGroups[i].Footer != null)
                    rows.AddRange(ReportItem.TableGroups[i].Footer.TableRows);
            }
            rows.AddRange(ReportItem.Footer.TableRows);
            return rows;
        }

        /// <summary>
        /// Removes each row component from the designer host. The array itself is left in place and
        /// is replaced by the caller.
        /// </summary>
        private void DestroyRows()
        {
            if (tableRows != null)
            {
                foreach (var tableRow in tableRows)
                {
                    GetDesignerHost().DestroyComponent(tableRow);
                }
            }
        }

        /// <summary>
        /// Returns early when there is no designer host. Otherwise it destroys, through the host,
        /// the report item behind each cell that has a designer, along with everything under that
        /// item, passing the negation of LockResources.
        /// </summary>
        private void DestroyCells()
        {
            if (cells != null)
            {
                var host = GetDesignerHost();
                if (host is null)
                    return;

                FixedPageDesigner page = DesignerHelper.GetFplDesigner(this);
                foreach (GridCell cell in cells)
                {
                    if (cell.Designer != null)
                        DesignerHelper.DestroyRecursively(host, cell.Designer.Component as ReportItem, page, !LockResources);
                }
            }
        }

        /// <summary>
        /// Counts the rows in the same sections that CollectRows and InitializeRowsAndCells visit,
        /// so the tableRows array matches the number of rows placed into it.
        /// </summary>
        private int GetNumberOfRows()
        {
            int result = ReportItem.Header.TableRows.Count;
            if (ReportItem.Details != null)
                result += ReportItem.Details.TableRows.Count;
            result += ReportItem.Footer.TableRows.Count;
            foreach (var group in ReportItem.TableGroups)
            {
                result += (group.Header != null) ? group.Header.TableRows.Count : 0;
                result += (group.Footer != null) ? group.Footer.TableRows.Count : 0;
            }
            return result;
        }

        #endregion
    }
}
