using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
	/// <summary>
	/// Represents the context in which tablix operations are executed.
	/// </summary>
	internal sealed class TablixOperationContext
	{
		private readonly TxViewModel _viewModel;
		private readonly TxGroup _activeColumnGroup, _activeRowGroup;
		private readonly ReadOnlyCollection<TxGroup> _columnGroups, _rowGroups;
		private readonly ReadOnlyCollection<TxColumn> _selectedColumns;
		private readonly ReadOnlyCollection<TxRow> _selectedRows;
		private readonly ReadOnlyCollection<TxCell> _selectedCells;
		private readonly ReadOnlyCollection<TxCell> _selectedEmptyCells;
		private readonly ReadOnlyCollection<TablixMember> _selectedMembers;

		/// <summary>
		///	The view model.
		/// </summary>
		public TxViewModel ViewModel => _viewModel;
		/// <summary>
		/// The active column group.
		/// </summary>
		public TxGroup ActiveColumnGroup => _activeColumnGroup;
		/// <summary>
		/// The active row group.
		/// </summary>
		public TxGroup ActiveRowGroup => _activeRowGroup;
		/// <summary>
		/// The column groups.
		/// </summary>
		public ReadOnlyCollection<TxGroup> ColumnGroups => _columnGroups;
		/// <summary>
		/// The row groups.
		/// </summary>
		public ReadOnlyCollection<TxGroup> RowGroups => _rowGroups;
		/// <summary>
		/// The columns selected in the context of executing operation.
		/// </summary>
		public ReadOnlyCollection<TxColumn> SelectedColumns => _selectedColumns;
		/// <summary>
		/// The rows selected in the context of executing operation.
		/// </summary>
		public ReadOnlyCollection<TxRow> SelectedRows => _selectedRows;
		/// <summary>
		/// <para>The cells selected in the context of executing operation.</para>
		/// <para>Contains cells that are not overlaps in the selections of columns and rows.</para>
		/// </summary>
		public ReadOnlyCollection<TxCell> SelectedCells => _selectedCells;
		/// <summary>
		/// <para>The empty cells selected in the context of executing operation.</para>
		/// <para>Can contain cells that are overlaps in the selections of columns and rows.</para>
		/// </summary>
		public ReadOnlyCollection<TxCell> SelectedEmptyCells => _selectedEmptyCells;
		/// <summary>
		/// The members selected in the context of executing operation.
		/// </summary>
		public ReadOnlyCollection<TablixMember> SelectedMembers => _selectedMembers;

		public TablixOperationContext(
			TxViewModel viewModel,
			TxGroup activeColumnGroup, TxGroup activeRowGroup,
			IEnumerable<TxGroup> columnGroups, IEnumerable<TxGroup> rowGroups,
			IEnumerable<TxColumn> selectedColumns, IEnumerable<TxRow> selectedRows,
			IEnumerable<TxCell> selectedCells, IEnumerable<TablixMember> selectedMembers)
		{
			// The column and row selections are materialized once because each is read twice, for
			// the exposed collections and for expanding into cells, so a lazy sequence is not
			// enumerated twice.
			List<TxColumn> columns = selectedColumns.ToList();
			List<TxRow> rows = selectedRows.ToList();

			_viewModel = viewModel;
			_activeColumnGroup = activeColumnGroup;
			_activeRowGroup = activeRowGroup;
			// Every sequence is copied into a list before wrapping, so later changes to the
			// caller's collections do not show through this context.
			_columnGroups = columnGroups.ToList().AsReadOnly();
			_rowGroups = rowGroups.ToList().AsReadOnly();
			_selectedColumns = columns.AsReadOnly();
			_selectedRows = rows.AsReadOnly();
			// Explicit cells come first, then cells of the selected columns, then of the selected
			// rows; Distinct drops a cell reached by more than one route and keeps its first
			// position.
			_selectedCells = selectedCells.Concat(_viewModel.GetCellsForColumns(columns)).Concat(_viewModel.GetCellsForRows(rows)).Distinct().ToList().AsReadOnly();
			// Empty cells are gathered only from selected columns and rows, never from the
			// explicit cell selection, and Distinct keeps a cell once even where a selected row
			// and column cross.
			_selectedEmptyCells = _viewModel.GetEmptyCellsForColumns(columns).Concat(_viewModel.GetEmptyCellsForRows(rows)).Distinct().ToList().AsReadOnly();
			_selectedMembers = selectedMembers.ToList().AsReadOnly();
		}
	}
}
