/*
 * Keeps a nested grid's columns in step with the table cell that hosts it. Enabling sizes the grid
 * to the cell's column count, copies the table's widths for the cell's column range and subscribes
 * to the table's add, remove and resize events, which Dispose unsubscribes. Each handler finds the
 * hosting cell again and maps a table column index to a local one by subtracting the cell's first
 * column. Add and remove go through the view model's operation wrapper, and each handler then
 * recopies or applies widths and refits the designer bounds.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid.Operations;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Grid
{
	internal class GridSynchronizer : IDisposable
	{
		public bool IsEnabled { get; private set; }

		private readonly GridViewModel _gridViewModel;

		public GridSynchronizer(GridViewModel gridViewModel)
		{
			_gridViewModel = gridViewModel;
		}

		private TableDesigner GetTable()
		{
			return _gridViewModel.Designer.Parent as TableDesigner;
		}

		/// <summary>
		/// IsEnabled is set for any grid-parented designer, but events are hooked only when that
		/// parent is a table.
		/// </summary>
		public void EnabledSynchronizationColumnWithParent()
		{
			if (_gridViewModel.Designer.IsParentGrid)
			{
				IsEnabled = true;
				var parentTable = GetTable();

				if(parentTable != null)
				{
					var targetCell = ((IGridDesigner)parentTable).Cells.FirstOrDefault(s => s.Designer == _gridViewModel.Designer);
					SyncColumnsCount(targetCell.NumberOfColumns);
					SyncColumnsWidth(parentTable.ReportItem.TableColumns.Select(item => item.Width).ToList(), targetCell.FirstColumn, targetCell.LastColumn);
					_gridViewModel.FixDesignerBounds();

					parentTable.OnAddedColumn += OnAddedColumn;
					parentTable.OnRemovedColumn += OnRemovedColumn;
					parentTable.OnResized += OnResized;
				}
			}
		}

		private void OnAddedColumn(int index)
		{
			var parentTable = GetTable();
			if (parentTable != null)
			{
				var targetCell = ((IGridDesigner)parentTable).Cells.FirstOrDefault(s => s.Designer == _gridViewModel.Designer);
				// Up to LastColumn + 1 is accepted so a column inserted right after the cell still
				// lands in the grid; a cell spanning 2..4 with index 5 adds at local index 3.
				if (targetCell == null || targetCell.FirstColumn > index || targetCell.LastColumn + 1 < index)
					return;

				var localIndex = Math.Abs(targetCell.FirstColumn - index);

				_gridViewModel.PerformOperation(() =>
				{
					GridOperations.AddColumn(this._gridViewModel, localIndex);
				}, false);
				SyncColumnsWidth(parentTable.ReportItem.TableColumns.Select(item => item.Width).ToList(),
						targetCell.FirstColumn, targetCell.LastColumn);
			}
			_gridViewModel.FixDesignerBounds();
		}

		private void OnRemovedColumn(int index)
		{
			var parentTable = GetTable();
			if (parentTable != null)
			{
				var targetCell = ((IGridDesigner)parentTable).Cells.FirstOrDefault(s => s.Designer == _gridViewModel.Designer);
				// A removal must hit a column inside the cell, so the range here is inclusive on
				// both ends.
				if (targetCell == null || targetCell.FirstColumn > index || targetCell.LastColumn < index)
					return;

				var localIndex = Math.Abs(targetCell.FirstColumn - index);

				_gridViewModel.PerformOperation(() =>
				{
					GridOperations.RemoveColumn(this._gridViewModel, localIndex);
				}, false);
				SyncColumnsWidth(parentTable.ReportItem.TableColumns.Select(item => item.Width).ToList(),
						targetCell.FirstColumn, targetCell.LastColumn);
			}
			_gridViewModel.FixDesignerBounds();
		}

		private void OnResized(System.Collections.Generic.IList<Length> widths)
		{
			var parentTable = GetTable();
			if (parentTable != null)
			{
				var targetCell = ((IGridDesigner)parentTable).Cells.FirstOrDefault(s => s.Designer == _gridViewModel.Designer);
				SyncColumnsWidth(widths, targetCell.FirstColumn, targetCell.LastColumn);
			}
			_gridViewModel.FixDesignerBounds();
		}
		/// <summary>
		/// Adds or removes at the last position one step at a time; the loop re-reads Columns.Count
		/// after each operation until it equals value.
		/// </summary>
		private void SyncColumnsCount(int value)
		{
			if (value > _gridViewModel.Columns.Count)
			{
				while (_gridViewModel.Columns.Count < value)
				{
					_gridViewModel.PerformOperation(() =>
					{
						GridOperations.AddColumn(this._gridViewModel, _gridViewModel.Columns.Count - 1);
					}, false);
				}
			}
			else
			{
				while (_gridViewModel.Columns.Count > value)
				{
					_gridViewModel.PerformOperation(() =>
					{
						GridOperations.RemoveColumn(this._gridViewModel, _gridViewModel.Columns.Count - 1);
					}, false);
				}
			}
		}

		/// <summary>
		/// Table widths lengths[startIndex..stopIndex] map to local columns from 0; local indexes
		/// past the grid's column count are skipped, so range 2..4 on a two-column grid sets
		/// columns 0 and 1 from table widths 2 and 3.
		/// </summary>
		private void SyncColumnsWidth(System.Collections.Generic.IList<Length> lengths, int startIndex, int stopIndex)
		{
			for (int i = startIndex; i <= stopIndex; i++)
			{
				var localIndex = Math.Abs(startIndex - i);

				if (localIndex < _gridViewModel.Columns.Count)
					_gridViewModel.Columns[localIndex].Width = lengths[i];
			}
		}

		/// <summary>
		/// Mirrors the subscription; IsEnabled is cleared only when a table parent is found to
		/// detach from.
		/// </summary>
		public void Dispose()
		{
			if (_gridViewModel.Designer.IsParentGrid)
			{
				var parentTable = GetTable();

				if (parentTable != null)
				{
					parentTable.OnAddedColumn -= OnAddedColumn;
					parentTable.OnRemovedColumn -= OnRemovedColumn;
					parentTable.OnResized -= OnResized;

					IsEnabled = false;
				}
			}
		}
	}
}
