/*
 * Keeps a grid nested inside a table cell in step with the table columns that cell spans. Enabling
 * copies the cell's column count and the table column widths into the grid, then subscribes to the
 * table's add, remove and resize events. Each handler finds the table cell range whose designer is
 * this grid's designer and maps table column indexes to grid indexes by subtracting FirstColumn.
 * The handler then updates the grid view model and calls FixDesignerBounds. Dispose detaches the
 * handlers.
 */
using System;
using System.Linq;
using DAL = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Operations;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
    internal class GridSynchronizer : IDisposable
    {
        private readonly GridViewModel _gridViewModel;
        /// <summary>
        /// Becomes true whenever the parent is a grid, even if no TableDesigner parent is found,
        /// and is cleared only by Dispose when the table is found.
        /// </summary>
        public bool IsEnabled { get; private set; }

        public GridSynchronizer(GridViewModel gridViewModel)
        {
            _gridViewModel = gridViewModel;
        }

        private TableDesigner GetTable() => _gridViewModel.Designer.Parent as TableDesigner;

        public void EnabledSynchronizationColumnWithParent()
        {
            if (_gridViewModel.Designer.IsParentGrid)
            {
                IsEnabled = true;
                var table = GetTable();
                if (table != null)
                {
                    // Casting both sides to object forces a reference comparison to find the range
                    // that holds this grid.
                    var cell = ((IGridDesigner)table).Cells.FirstOrDefault(range => (object)range.Designer == (object)_gridViewModel.Designer);
                    SyncColumnsCount(cell.NumberOfColumns);
                    SyncColumnsWidth(table.ReportItem.TableColumns.Select(column => column.Width).ToList(), cell.FirstColumn, cell.LastColumn);
                    _gridViewModel.FixDesignerBounds();
                    table.OnAddedColumn += OnAddedColumn;
                    table.OnRemovedColumn += OnRemovedColumn;
                    table.OnResized += OnResized;
                }
            }
        }

        private void OnAddedColumn(int index)
        {
            var table = GetTable();
            if (table != null)
            {
                var cell = ((IGridDesigner)table).Cells.FirstOrDefault(range => (object)range.Designer == (object)_gridViewModel.Designer);
                // Accepts indexes from FirstColumn through LastColumn + 1, so a column inserted
                // right after the range still reaches the grid. For example, with range 2..4,
                // index 5 gives inner index 3, and index 6 is ignored.
                if (cell == null || cell.FirstColumn > index || cell.LastColumn + 1 < index) return;

                var innerIndex = Math.Abs(cell.FirstColumn - index);

                _gridViewModel.PerformOperation(() => GridOperations.AddColumn(_gridViewModel, innerIndex), false);
                SyncColumnsWidth(table.ReportItem.TableColumns.Select(column => column.Width).ToList(), cell.FirstColumn, cell.LastColumn);
            }
            _gridViewModel.FixDesignerBounds();
        }

        private void OnRemovedColumn(int index)
        {
            var table = GetTable();
            if (table != null)
            {
                var cell = ((IGridDesigner)table).Cells.FirstOrDefault(range => (object)range.Designer == (object)_gridViewModel.Designer);
                // Unlike the add case, only indexes inside the range are removed from the grid.
                if (cell == null || cell.FirstColumn > index || cell.LastColumn < index) return;

                var innerIndex = Math.Abs(cell.FirstColumn - index);

                _gridViewModel.PerformOperation(() => GridOperations.RemoveColumn(_gridViewModel, innerIndex), false);
                SyncColumnsWidth(table.ReportItem.TableColumns.Select(column => column.Width).ToList(), cell.FirstColumn, cell.LastColumn);
            }
            _gridViewModel.FixDesignerBounds();
        }

        private void OnResized(System.Collections.Generic.IList<DAL.Length> sizes)
        {
            var table = GetTable();
            if (table != null)
            {
                var cell = ((IGridDesigner)table).Cells.FirstOrDefault(range => (object)range.Designer == (object)_gridViewModel.Designer);
                SyncColumnsWidth(sizes, cell.FirstColumn, cell.LastColumn);
            }
            _gridViewModel.FixDesignerBounds();
        }

        /// <summary>
        /// Grows by adding at the last index, or shrinks by removing the last column, until the
        /// grid's column count equals the requested number.
        /// </summary>
        private void SyncColumnsCount(int numberOfColumns)
        {
            while (numberOfColumns > _gridViewModel.Columns.Count)
                _gridViewModel.PerformOperation(() =>
                           GridOperations.AddColumn(_gridViewModel, _gridViewModel.Columns.Count - 1), false);
            while (_gridViewModel.Columns.Count > numberOfColumns)
                _gridViewModel.PerformOperation(() =>
                      GridOperations.RemoveColumn(_gridViewModel, _gridViewModel.Columns.Count - 1), false);
        }

        /// <summary>
        /// Copies sizes[firstColumn..lastColumn] onto grid columns 0 onward. For example, range
        /// 2..4 copies sizes[2], sizes[3] and sizes[4] onto grid columns 0, 1 and 2. Indexes beyond
        /// the grid's current column count are skipped.
        /// </summary>
        private void SyncColumnsWidth(System.Collections.Generic.IList<DAL.Length> sizes, int firstColumn, int lastColumn)
        {
            for (var i = firstColumn; i <= lastColumn; i++)
            {
                var innerIndex = Math.Abs(firstColumn - i);
                if (innerIndex < _gridViewModel.Columns.Count)
                    _gridViewModel.Columns[innerIndex].Width = sizes[i];
            }
        }

        /// <summary>
        /// Handlers are detached only while the parent is still a grid and the TableDesigner parent
        /// is still reachable.
        /// </summary>
        public void Dispose()
        {
            if (_gridViewModel.Designer.IsParentGrid)
            {
                var table = GetTable();
                if (table != null)
                {
                    table.OnAddedColumn -= OnAddedColumn;
                    table.OnRemovedColumn -= OnRemovedColumn;
                    table.OnResized -= OnResized;
                    IsEnabled = false;
                }
            }
        }

    }
}
