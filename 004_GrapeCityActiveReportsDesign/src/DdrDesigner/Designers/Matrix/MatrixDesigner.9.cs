/*
 * Serves as the grid adapter for a matrix report item's designer. It reports which cells, rows and
 * columns are selected, maps row and column indexes to the matrix row and column components, and
 * moves the selection in response to arrow keys. The adapter properties call InitializeGridAdapter
 * whenever their backing field is still null. Other helpers do three jobs: they classify a cell as
 * corner, group header or detail by comparing its position with the grouping counts; they count
 * grid rows and columns, including at most one subtotal line each way; and they create text boxes
 * and grid cells for the items inside the matrix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.WizardFilter;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	[ToolboxItem(false)]
	public sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		#region IMatrixDDrDesigner Members



		/// <summary>
		/// A cell counts as selected when either its designer's component or its designated item is
		/// selected, and cells lacking a designer or component are skipped. A row or column counts
		/// as selected when the matrix row or column component at that index is selected.
		/// </summary>
		GridSelection IGridAdapter.GetSelection()
		{
			List<GridCell> cs = new List<GridCell>();
			foreach (GridCell c in ((IGridAdapter)this).Cells)
			{
				if (c == null || c.Designer == null || c.Designer.Component == null)
					continue;
				if (SelectionService.GetComponentSelected(c.Designer.Component) || c.DesignatedItem != null && SelectionService.GetComponentSelected(c.DesignatedItem))
				{
					cs.Add(c);
				}
			}
			List<int> cols = new List<int>();
			for (int i = 0; i < ((IGridAdapter)this).ColumnWidths.Count; i++)
			{
				if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForColumn(i)))
					cols.Add(i);
			}
			List<int> rows = new List<int>();
			for (int i = 0; i < ((IGridAdapter)this).RowHeights.Count; i++)
			{
				if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForRow(i)))
					rows.Add(i);
			}

			List<GridCell> cs2 = null;
			// For FPL reports, a fourth list is built from the directly selected cells plus every
			// cell of each selected column and row. It is then de-duplicated and limited to cells
			// holding data regions. For example, selecting column 2 adds cells.GetCell(0, 2),
			// GetCell(1, 2) and so on, one for each matrix row.
			if (DesignerUtilities.IsFplReport(Component))
			{
				var cs3 = new List<GridCell>(cs);
				cs3.AddRange(cols.SelectMany(column => _matrixRows.Select((c, index) => cells.GetCell(index, column))));
				cs3.AddRange(rows.SelectMany(row => _matrixColumns.Select((c, index) => cells.GetCell(row, index))));
				cs2 = cs3.Distinct().Where(a => a != null && DesignerUtilities.IsDataRegionEx(a.Designer.ReportItem)).ToList();
			}

			// The fourth list stays null for reports that are not FPL.
			return new GridSelection(cs, rows, cols, cs2);
		}

		/// <summary>
		/// An out-of-range index, or a column array that has not been built yet, yields null
		/// instead of throwing.
		/// </summary>
		object IGridAdapter.GetComponentForColumn(int index)
		{
			if (index < 0 || _matrixColumns == null || _matrixColumns.Length <= index)
				return null;
			return _matrixColumns[index];
		}

		object IGridAdapter.GetComponentForRow(int index)
		{
			if (index < 0 || _matrixRows == null || _matrixRows.Length <= index)
				return null;
			return _matrixRows[index];
		}

		void IGridAdapter.Update()
		{
			// The flag must be read before UpdateGridAdapter runs, because it records whether the
			// grid had neither cells nor a control glyph beforehand; only in that case is the grid
			// UI reset afterwards.
			bool resetGrid = cells == null && ControlGlyph == null;
			UpdateGridAdapter(true, false);
			// A matrix nested in a parent grid is resized to match the size of its parent cell.
			if (IsParentGrid)
			{
				Length width, height;
				GetParentCellSize(out width, out height);
				ReportItem.Width = width;
				ReportItem.Height = height;
			}
			if (resetGrid && gridUI != null)
				gridUI.Reset(false);
		}

		IList<Length> IGridAdapter.RowHeights
		{
			get
			{
				if (_rowHeights == null)
					InitializeGridAdapter();
				return _rowHeights;
			}
		}

		IList<Length> IGridAdapter.ColumnWidths
		{
			get
			{
				if (_columnWidths == null)
					InitializeGridAdapter();
				return _columnWidths;
			}
		}

		/// <summary>
		/// Row headers carry no image.
		/// </summary>
		GridImage IGridAdapter.GetRowHeaderImage(int index)
		{
			return GridImage.Empty;
		}

		BehaviorListBase IGridAdapter.Cells
		{
			get
			{
				if (cells == null)
					InitializeGridAdapter();
				return cells;
			}
		}

		/// <summary>
		/// A cell selection takes priority and is handed to the grid UI using the first selected
		/// cell. Otherwise only the first selected row or column moves, and moves are clamped at
		/// the ends: with row 0 selected, Up keeps row 0. True is returned whenever a row or column
		/// was selected, even for keys that are not handled.
		/// </summary>
		bool IGridAdapter.MoveSelection(KeyEventArgs ea)
		{
			var selection = ((IGridAdapter)this).GetSelection();
			if (selection.Cells != null && selection.Cells.Length > 0)
			{
				return gridUI.MoveCellSelection(selection.Cells[0], ea);
			}
			if (selection.Rows != null && selection.Rows.Length > 0)
			{
				if (ea.KeyCode == Keys.Up)
				{
					var row = selection.Rows[0] > 0 ? _matrixRows[selection.Rows[0] - 1] : _matrixRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
				}
				else if (ea.KeyCode == Keys.Down)
				{
					var row = selection.Rows[0] < _matrixRows.Length - 1 ?
							_matrixRows[selection.Rows[0] + 1] : _matrixRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
				}
				else if (ea.KeyCode == Keys.Right)
				{
					// Right leaves the row header and selects the first cell, in cell-list order,
					// that starts in this row.
					var c = GetFirstRowCell(selection.Rows[0]);
					if (c != null && c.Designer != null)
						SelectionService.SetSelectedComponents(new IComponent[] { c.Designer.Component }, SelectionTypes.Replace);
				}
				return true;
			}
			if (selection.Columns != null && selection.Columns.Length > 0)
			{
				if (ea.KeyCode == Keys.Left)
				{
					var column = selection.Columns[0] > 0 ? _matrixColumns[selection.Columns[0] - 1] : _matrixColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { column }, SelectionTypes.Replace);
				}
				else if (ea.KeyCode == Keys.Right)
				{
					var column = selection.Columns[0] < _matrixColumns.Length - 1 ? _matrixColumns[selection.Columns[0] + 1] : _matrixColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { column }, SelectionTypes.Replace);
				}
				else if (ea.KeyCode == Keys.Down)
				{
					// Down leaves the column header and selects the first cell that starts in this
					// column.
					var c = GetFirstColumnCell(selection.Columns[0]);
					if (c != null && c.Designer != null)
						SelectionService.SetSelectedComponents(new IComponent[] { c.Designer.Component }, SelectionTypes.Replace);
				}
				return true;
			}
			return false;
		}

		#endregion

		#region Wizard Methods

		/// <summary>
		/// The panel built depends on SmartPanelTarget; the grouping panels also receive
		/// SelectedGroupIndex, and any other target falls back to the main panel.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.RowGrouping:
					return MatrixSmartPanelBuilder.BuildRowGroupingSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.ColumnGrouping :
					return MatrixSmartPanelBuilder.BuildColumnGroupingSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.Filters :
					return MatrixSmartPanelBuilder.BuildFiltersSmartPanel(this);
				default:
					return MatrixSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}


		#endregion

		/// <summary>
		/// When the selection is not a matrix cell, the first cell is used; null is returned only
		/// when no cells exist.
		/// </summary>
		private GridCell GetCellForItemAdding()
		{
			GridCell cell;
			if (GetSelectedCellType(out cell) == MatrixCellType.Invalid)
			{
				if (cells == null || cells.Count == 0)
					return null;
				cell = cells[0];
			}
			return cell;
		}

		/// <summary>
		/// Rejects null, Line and every type derived from it, and TableOfContents.
		/// </summary>
		private static bool CanAccept(Type type)
		{
			return type != null
				&& !typeof(Line).IsAssignableFrom(type)
				&& type != typeof(TableOfContents);
		}

		/// <summary>
		/// Local drops are refused for server reports, while remote drops skip that check.
		/// TableOfContents is rejected by comparing type names, since the drop data carries only a
		/// name.
		/// </summary>
		private bool CanAccept(ComponentDropInfo data)
		{
			var report = GetService(typeof(PageReport)) as PageReport;
			if (report == null)
				return false;
			if (!data.IsRemote)
			{
				if (ServerReportChecker.IsServerReport(report.Report))
					return false;
			}
			return data.Type != typeof(TableOfContents).Name;
		}

		/// <summary>
		/// The grid has one header row per column grouping, plus the matrix rows, plus a single
		/// subtotal row if any row grouping has subtotal items. For example, 2 column groupings, 1
		/// matrix row and a subtotal give 4 rows.
		/// </summary>
		private int GetNumberOfRows()
		{
			int subtotalRow = 0;
			foreach (var rowGrp in ReportItem.RowGroupings)
			{
				if (rowGrp.DynamicRows.Subtotal != null && rowGrp.DynamicRows.Subtotal.ReportItems.Count > 0)
				{
					subtotalRow = 1;
					break;
				}
			}
			return ReportItem.ColumnGroupings.Count + ReportItem.MatrixRows.Count + subtotalRow;
		}

		/// <summary>
		/// The column count mirrors the row count: matrix columns, plus one header column per row
		/// grouping, plus one subtotal column. For example, 1 matrix column and 2 row groupings
		/// without a subtotal give 3 columns.
		/// </summary>
		private int GetNumberOfColumns()
		{
			int subtotalColumn = 0;
			foreach (var colGrp in ReportItem.ColumnGroupings)
			{
				if (colGrp.DynamicColumns.Subtotal != null && colGrp.DynamicColumns.Subtotal.ReportItems.Count > 0)
				{
					subtotalColumn = 1;
					break;
				}
			}
			return ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count + subtotalColumn;
		}

		/// <summary>
		/// True as soon as any row grouping has at least one static row.
		/// </summary>
		private bool HasStaticRowGroups
		{
			get
			{
				foreach (RowGrouping grp in ReportItem.RowGroupings)
					if (grp.StaticRows != null && grp.StaticRows.Count > 0)
						return true;
				return false;
			}
		}

		private bool HasStaticColumnGroups
		{
			get
			{
				foreach (ColumnGrouping grp in ReportItem.ColumnGroupings)
					if (grp.StaticColumns != null && grp.StaticColumns.Count > 0)
						return true;
				return false;
			}
		}

		/// <summary>
		/// Applies the same subtotal test that GetNumberOfColumns uses.
		/// </summary>
		private bool GetHasSubtotalColumn()
		{
			foreach (ColumnGrouping grp in ReportItem.ColumnGroupings)
			{
				if (grp.DynamicColumns.Subtotal != null && grp.DynamicColumns.Subtotal.ReportItems.Count > 0)
					return true;
			}
			return false;
		}

		private bool GetHasSubtotalRow()
		{
			foreach (RowGrouping grp in ReportItem.RowGroupings)
			{
				if (grp.DynamicRows.Subtotal != null && grp.DynamicRows.Subtotal.ReportItems.Count > 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when no cell starts at that row.
		/// </summary>
		private GridCell GetFirstRowCell(int rowIndex)
		{
			return cells.Cast<GridCell>().FirstOrDefault(b => b.FirstRow == rowIndex);
		}

		private GridCell GetFirstColumnCell(int columnIndex)
		{
			return cells.Cast<GridCell>().FirstOrDefault(b => b.FirstColumn == columnIndex);
		}

		/// <summary>
		/// The widths of all matrix columns are summed starting from a zero length, so an empty
		/// collection yields zero.
		/// </summary>
		private Length GetDataCellWidth()
		{
			Length sum = DesignerCultureService.ZeroLength;
			foreach (PageReportModel.MatrixColumn column in ReportItem.MatrixColumns)
				sum += column.Width;
			return sum;
		}

		private Length GetDataCellHeight()
		{
			Length sum = DesignerCultureService.ZeroLength;
			foreach (PageReportModel.MatrixRow row in ReportItem.MatrixRows)
				sum += row.Height;
			return sum;
		}

		internal MatrixCellType GetSelectedCellType()
		{
			GridCell tmp;
			return GetSelectedCellType(out tmp);
		}

		/// <summary>
		/// Returns Invalid in four cases: the row or column arrays are not built, there is no grid
		/// UI, the primary selection is not a report item, or the item lies in no grid cell.
		/// parentCell can therefore be null on return.
		/// </summary>
		private MatrixCellType GetSelectedCellType(out GridCell parentCell)
		{
			parentCell = null;
            if (_matrixColumns == null || _matrixRows == null)
				return MatrixCellType.Invalid;

			if (gridUI == null)
				return MatrixCellType.Invalid;
			var obj = SelectionService.PrimarySelection as ReportItem;
			if (obj == null)
				return MatrixCellType.Invalid;
			parentCell = gridUI.GetIemCell(obj);
			if (parentCell == null)
				return MatrixCellType.Invalid;
			return GetCellType(parentCell);
		}

		/// <summary>
		/// The corner spans RowGroupings.Count columns and ColumnGroupings.Count rows. With 2 row
		/// groupings and 1 column grouping, column 1 row 0 is Corner, column 3 row 0 is a column
		/// group, column 0 row 2 is a row group, and column 3 row 2 is Details.
		/// </summary>
		private MatrixCellType GetCellType(GridCell cell)
		{
			if (cell.FirstColumn < ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
				return MatrixCellType.Corner;
			if (cell.FirstColumn >= ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
			{
				// A header row's index doubles as its column grouping index. The cell is static
				// only if that grouping has static columns.
				if (!HasStaticColumnGroups)
					return MatrixCellType.DynamicColumnGroup;
				if (ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns == null
					|| ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns.Count <= 0)
					return MatrixCellType.DynamicColumnGroup;
				return MatrixCellType.StaticColumnGroup;
			}
			if (cell.FirstRow >= ReportItem.ColumnGroupings.Count && cell.FirstColumn < ReportItem.RowGroupings.Count)
			{
				// Likewise, a header column's index selects the row grouping whose static rows
				// decide the type.
				if (!HasStaticRowGroups)
					return MatrixCellType.DynamicRowGroup;
				if (ReportItem.RowGroupings[cell.FirstColumn].StaticRows == null
					|| ReportItem.RowGroupings[cell.FirstColumn].StaticRows.Count <= 0)
					return MatrixCellType.DynamicRowGroup;
				return MatrixCellType.StaticRowGroup;
			}
			return MatrixCellType.Details;
		}

		private bool IsDynamicColumnGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.DynamicColumnGroup;
		}

		private bool IsDynamicRowGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.DynamicRowGroup;
		}

		private bool IsStaticColumnGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.StaticColumnGroup;
		}

		private bool IsStaticRowGroupCell()
		{
			return GetSelectedCellType() == MatrixCellType.StaticRowGroup;
		}


		/// <summary>
		/// The text box is created through the designer host, given this matrix's layer name, and
		/// has its designer defaults applied.
		/// </summary>
		private PageReportModel.TextBox CreateDefaultCellItem()
		{
			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return null;
			var item = host.CreateComponent(typeof(PageReportModel.TextBox)) as PageReportModel.TextBox;
			item.LayerName = LayerName;
			var itemDesigner = host.GetDesigner(item) as ReportItemDesigner;
			if (itemDesigner != null)
				itemDesigner.InitializeComponentDefaults();
			return item;
		}

		/// <summary>
		/// Only containers holding exactly one report item are accepted. That item is sited, and
		/// its designer defaults are applied only while its name is empty. It is then wrapped in a
		/// GridCell with the given bounds and designation.
		/// </summary>
		private GridCell CreateGridCell(IRdlContainer container, int c0, int c1, int r0, int r1,
			GridCell.Designation designation)
		{
			if (container == null || container.ReportItems.Count != 1)
				return null;

			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return null;

			DesignerUtilities.SiteReportComponent(host, container.ReportItems[0]);
			var designer = host.GetDesigner(container.ReportItems[0]) as ReportItemDesigner;
			if (designer == null)
				return null;

			if(container.ReportItems[0].Name.Length == 0)
				designer.InitializeComponentDefaults();

			return new GridCell(designer, c0, c1, r0, r1, designation);
		}
	}
}
