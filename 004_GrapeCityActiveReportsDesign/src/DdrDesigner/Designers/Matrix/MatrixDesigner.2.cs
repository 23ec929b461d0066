/*
 * Maps a matrix report item onto a generic grid editing surface. The grid adapter interface
 * exposes matrix rows, columns, cell ranges and sizes, and builds them through
 * InitializeGridAdapter the first time a backing field is read while still null. Arrow keys move
 * the designer selection between whole rows, whole columns and cells. A selected cell is
 * classified as corner, group header or detail by comparing its position with the counts of row
 * and column groupings: row group headers take the leftmost columns and column group headers take
 * the top rows. Factory helpers build groupings, matrix rows and static rows, each seeded with a
 * default text box from the designer host. The smart panel wizard is chosen from SmartPanelTarget
 * and SelectedGroupIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using TextBox = GrapeCity.ActiveReports.PageReportModel.TextBox;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	internal sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		/// <summary>
		/// Returns null rather than throwing when the index is negative or past the end, or when
		/// the column array has not been built yet, so callers must handle null.
		/// </summary>
		object IGridAdapter.GetComponentForColumn(int columnIndex)
		{
			if (columnIndex < 0 || _matrixColumns == null || _matrixColumns.Length <= columnIndex)
			{
				return null;
			}
			return _matrixColumns[columnIndex];
		}

		/// <summary>
		/// Row counterpart of GetComponentForColumn, with the same null results for bad indexes or
		/// an unbuilt row array.
		/// </summary>
		object IGridAdapter.GetComponentForRow(int rowIndex)
		{
			if (rowIndex < 0 || _matrixRows == null || _matrixRows.Length <= rowIndex)
			{
				return null;
			}
			return _matrixRows[rowIndex];
		}

		void IGridAdapter.Update()
		{
			// True only when the grid had neither cells nor a control glyph before this refresh.
			// In that case gridUI is reset after the update so it picks up the newly built layout.
			bool flag = cells == null && ControlGlyph == null;
			UpdateGridAdapter(true, false);
			// A matrix nested in a parent grid cell is resized to that cell, so the nested item
			// always fills it.
			if (IsParentGrid)
			{
				GetParentCellSize(out Length width, out Length height);
				ReportItem.Width = width;
				ReportItem.Height = height;
			}
			if (flag && gridUI != null)
			{
				gridUI.Reset(false);
			}
		}

		/// <summary>
		/// Lazy getter: the first read on a fresh designer runs InitializeGridAdapter, and the
		/// getter then returns whatever that call left in _rowHeights.
		/// </summary>
		IList<Length> IGridAdapter.RowHeights
		{
			get
			{
				if (_rowHeights == null)
				{
					InitializeGridAdapter();
				}
				return _rowHeights;
			}
		}

		IList<Length> IGridAdapter.ColumnWidths
		{
			get
			{
				if (_columnWidths == null)
				{
					InitializeGridAdapter();
				}
				return _columnWidths;
			}
		}

		/// <summary>
		/// Matrix row headers have neither an image nor text.
		/// </summary>
		ImageWithText IGridAdapter.GetRowHeaderImage(int row)
		{
			return ImageWithText.Empty;
		}

		CellRangeList IGridAdapter.Cells
		{
			get
			{
				if (cells == null)
				{
					InitializeGridAdapter();
				}
				return cells;
			}
		}

		/// <summary>
		/// A cell selection is handed to gridUI. A row selection handles Up, Down and Right, and a
		/// column selection handles Left, Right and Down. Any other key is still reported as
		/// handled (true) and so is swallowed. The method returns false only when nothing in the
		/// grid is selected.
		/// </summary>
		bool IGridAdapter.MoveSelection(KeyEventArgs e)
		{
			GridSelection selection = ((IGridAdapter)this).GetSelection();
			if (selection.Cells != null && selection.Cells.Length != 0)
			{
				return gridUI.MoveCellSelection(selection.Cells[0], e);
			}
			if (selection.Rows != null && selection.Rows.Length != 0)
			{
				if (e.KeyCode == Keys.Up)
				{
					// Clamped at the top edge. Example: if row 0 is selected, Up reselects row 0
					// instead of indexing -1.
					MatrixRow matrixRow = ((selection.Rows[0] > 0) ? _matrixRows[selection.Rows[0] - 1] : _matrixRows[selection.Rows[0]]);
					SelectionService.SetSelectedComponents(new IComponent[1] { matrixRow }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Down)
				{
					// Clamped at the bottom edge. With 4 rows and row 3 selected, Down keeps row
					// 3.
					MatrixRow matrixRow = ((selection.Rows[0] < _matrixRows.Length - 1) ? _matrixRows[selection.Rows[0] + 1] : _matrixRows[selection.Rows[0]]);
					SelectionService.SetSelectedComponents(new IComponent[1] { matrixRow }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Right)
				{
					// Right jumps from a row header into the first cell range, in list order, that
					// starts on that row.
					ReportCellRange firstRowCell = GetFirstRowCell(selection.Rows[0]);
					if (firstRowCell != null && firstRowCell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new IComponent[1] { firstRowCell.Designer.Component }, SelectionTypes.Replace);
					}
				}
				return true;
			}
			if (selection.Columns != null && selection.Columns.Length != 0)
			{
				if (e.KeyCode == Keys.Left)
				{
					MatrixColumn matrixColumn = ((selection.Columns[0] > 0) ? _matrixColumns[selection.Columns[0] - 1] : _matrixColumns[selection.Columns[0]]);
					SelectionService.SetSelectedComponents(new IComponent[1] { matrixColumn }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Right)
				{
					MatrixColumn matrixColumn = ((selection.Columns[0] < _matrixColumns.Length - 1) ? _matrixColumns[selection.Columns[0] + 1] : _matrixColumns[selection.Columns[0]]);
					SelectionService.SetSelectedComponents(new IComponent[1] { matrixColumn }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Down)
				{
					// Down jumps from a column header into the first cell range that starts in
					// that column.
					ReportCellRange firstColumnCell = GetFirstColumnCell(selection.Columns[0]);
					if (firstColumnCell != null && firstColumnCell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new IComponent[1] { firstColumnCell.Designer.Component }, SelectionTypes.Replace);
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Read by CreateWizard together with SelectedGroupIndex. Both should describe the wanted
		/// page before the wizard is built.
		/// </summary>
		private SmartPanelPage SmartPanelTarget { get; set; }

		internal int SelectedGroupIndex { get; private set; }

		public IWizardNavigator CreateWizard()
		{
			// Any other value, including the enum default, falls back to the main panel. The
			// filters page ignores the group index.
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.RowGrouping:
					return MatrixSmartPanelBuilder.BuildRowGroupingSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.ColumnGrouping:
					return MatrixSmartPanelBuilder.BuildColumnGroupingSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.Filters:
					return MatrixSmartPanelBuilder.BuildFiltersSmartPanel(this);
				default:
					return MatrixSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}

		/// <summary>
		/// Uses the selected cell when its type is valid. Otherwise it takes the first cell range,
		/// or returns null when the grid has no cells yet.
		/// </summary>
		private ReportCellRange GetCellForItemAdding()
		{
			ReportCellRange selectedCell;
			MatrixCellType selectedCellType = GetSelectedCellType(out selectedCell);
			if (selectedCellType == MatrixCellType.Invalid)
			{
				if (cells == null || cells.Count == 0)
				{
					return null;
				}
				selectedCell = cells[0];
			}
			return selectedCell;
		}

		/// <summary>
		/// Rejects null, Line and any subclass of it, and exactly TableOfContents. The
		/// TableOfContents test is type equality, so its subclasses are not rejected here.
		/// </summary>
		private static bool CanAccept(Type type)
		{
			if (type != null && !typeof(Line).IsAssignableFrom(type))
			{
				return type != typeof(TableOfContents);
			}
			return false;
		}

		/// <summary>
		/// Without a PageReport service nothing is accepted. In a server report only remote items
		/// are accepted. Otherwise every item except a table of contents is accepted, matched by
		/// type name string. Each result goes through CompositionCapabilities' bool conversion.
		/// </summary>
		private bool CanAccept(PageReportItem item)
		{
			PageReport pageReport = GetService(typeof(PageReport)) as PageReport;
			if (pageReport == null)
			{
				return (bool)new CompositionCapabilities(false);
			}
			if (!item.IsRemote && ReportServerExtensions.IsServerReport(pageReport.Report))
			{
				return (bool)new CompositionCapabilities(false);
			}
			return (bool)new CompositionCapabilities(item.Type != typeof(TableOfContents).Name);
		}

		/// <summary>
		/// One header row per column grouping, plus the data rows, plus at most one subtotal row.
		/// Example: 2 column groupings, 1 matrix row and a subtotal on any row grouping give 4.
		/// Several subtotals still add only 1.
		/// </summary>
		private int GetNumberOfRows()
		{
			int num = 0;
			foreach (RowGrouping rowGrouping in ReportItem.RowGroupings)
			{
				if (rowGrouping.DynamicRows.Subtotal != null && rowGrouping.DynamicRows.Subtotal.ReportItems.Count > 0)
				{
					num = 1;
					break;
				}
			}
			return ReportItem.ColumnGroupings.Count + ReportItem.MatrixRows.Count + num;
		}

		/// <summary>
		/// One header column per row grouping, plus the data columns, plus at most one subtotal
		/// column if any column grouping has a subtotal with items.
		/// </summary>
		private int GetNumberOfColumns()
		{
			int num = 0;
			foreach (ColumnGrouping columnGrouping in ReportItem.ColumnGroupings)
			{
				if (columnGrouping.DynamicColumns.Subtotal != null && columnGrouping.DynamicColumns.Subtotal.ReportItems.Count > 0)
				{
					num = 1;
					break;
				}
			}
			return ReportItem.MatrixColumns.Count + ReportItem.RowGroupings.Count + num;
		}

		/// <summary>
		/// True as soon as any row grouping has at least one static row. It is false when there are
		/// no row groupings.
		/// </summary>
		private bool HasStaticRowGroups
		{
			get
			{
				foreach (RowGrouping rowGrouping in ReportItem.RowGroupings)
				{
					if (rowGrouping.StaticRows != null && rowGrouping.StaticRows.Count > 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		private bool HasStaticColumnGroups
		{
			get
			{
				foreach (ColumnGrouping columnGrouping in ReportItem.ColumnGroupings)
				{
					if (columnGrouping.StaticColumns != null && columnGrouping.StaticColumns.Count > 0)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Same test that sets the extra subtotal column in GetNumberOfColumns.
		/// </summary>
		private bool GetHasSubtotalColumn()
		{
			foreach (ColumnGrouping columnGrouping in ReportItem.ColumnGroupings)
			{
				if (columnGrouping.DynamicColumns.Subtotal != null && columnGrouping.DynamicColumns.Subtotal.ReportItems.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same test that sets the extra subtotal row in GetNumberOfRows.
		/// </summary>
		private bool GetHasSubtotalRow()
		{
			foreach (RowGrouping rowGrouping in ReportItem.RowGroupings)
			{
				if (rowGrouping.DynamicRows.Subtotal != null && rowGrouping.DynamicRows.Subtotal.ReportItems.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Linear scan of cells. It needs cells to be non-null, because Cast on a null sequence
		/// throws, so call it only after the grid is built.
		/// </summary>
		private ReportCellRange GetFirstRowCell(int rowIndex)
		{
			return (from cell in cells.Cast<ReportCellRange>()
				where cell.FirstRow == rowIndex
				select cell).FirstOrDefault();
		}

		private ReportCellRange GetFirstColumnCell(int columnIndex)
		{
			return (from cell in cells.Cast<ReportCellRange>()
				where cell.FirstColumn == columnIndex
				select cell).FirstOrDefault();
		}

		/// <summary>
		/// Sums only the data columns, starting from zero length, so no columns gives zero. Row
		/// group header widths are not included.
		/// </summary>
		private Length GetDataCellWidth()
		{
			Length result = DesignerCultureService.ZeroLength;
			foreach (MatrixColumn matrixColumn in ReportItem.MatrixColumns)
			{
				result += matrixColumn.Width;
			}
			return result;
		}

		/// <summary>
		/// Sums only data row heights. Column group header heights are not included.
		/// </summary>
		private Length GetDataCellHeight()
		{
			Length result = DesignerCultureService.ZeroLength;
			foreach (MatrixRow matrixRow in ReportItem.MatrixRows)
			{
				result += matrixRow.Height;
			}
			return result;
		}

		internal MatrixCellType GetSelectedCellType()
		{
			ReportCellRange selectedCell;
			return GetSelectedCellType(out selectedCell);
		}

		/// <summary>
		/// Returns Invalid and a null cell when the arrays or gridUI are not built, when the
		/// primary selection is not a report item, or when that item has no cell in the grid.
		/// </summary>
		private MatrixCellType GetSelectedCellType(out ReportCellRange selectedCell)
		{
			selectedCell = null;
			if (_matrixColumns == null || _matrixRows == null)
			{
				return MatrixCellType.Invalid;
			}
			if (gridUI == null)
			{
				return MatrixCellType.Invalid;
			}
			if (!(SelectionService.PrimarySelection is GrapeCity.ActiveReports.PageReportModel.ReportItem primarySelection))
			{
				return MatrixCellType.Invalid;
			}
			selectedCell = gridUI.GetItemCell(primarySelection);
			if (selectedCell == null)
			{
				return MatrixCellType.Invalid;
			}
			return GetCellType(selectedCell);
		}

		/// <summary>
		/// With R row groupings and C column groupings, cells left of column R and above row C form
		/// the corner. Example with R=2 and C=1: (row 0, col 1) is Corner, (0, 3) is a column group
		/// header, (2, 0) is a row group header and (2, 3) is Details.
		/// </summary>
		private MatrixCellType GetCellType(ReportCellRange cell)
		{
			if (cell.FirstColumn < ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
			{
				return MatrixCellType.Corner;
			}
			if (cell.FirstColumn >= ReportItem.RowGroupings.Count && cell.FirstRow < ReportItem.ColumnGroupings.Count)
			{
				if (!HasStaticColumnGroups)
				{
					return MatrixCellType.DynamicColumnGroup;
				}
				// The header row index doubles as the column grouping index. That row is static
				// only when its own grouping has static columns, even if another grouping does.
				if (ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns != null && ReportItem.ColumnGroupings[cell.FirstRow].StaticColumns.Count > 0)
				{
					return MatrixCellType.StaticColumnGroup;
				}
				return MatrixCellType.DynamicColumnGroup;
			}
			if (cell.FirstRow >= ReportItem.ColumnGroupings.Count && cell.FirstColumn < ReportItem.RowGroupings.Count)
			{
				if (!HasStaticRowGroups)
				{
					return MatrixCellType.DynamicRowGroup;
				}
				// The header column index doubles as the row grouping index, mirroring the column
				// case.
				if (ReportItem.RowGroupings[cell.FirstColumn].StaticRows != null && ReportItem.RowGroupings[cell.FirstColumn].StaticRows.Count > 0)
				{
					return MatrixCellType.StaticRowGroup;
				}
				return MatrixCellType.DynamicRowGroup;
			}
			return MatrixCellType.Details;
		}

		/// <summary>
		/// Each of these predicates re-evaluates the current selection on every call.
		/// </summary>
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
		/// Created through the designer host so the item is sited. Returns null when there is no
		/// host. The matrix's layer is copied, and defaults are applied only when a
		/// ReportItemDesigner is found.
		/// </summary>
		private TextBox CreateDefaultCellItem()
		{
			IDesignerHost designerHost = GetDesignerHost();
			if (designerHost == null)
			{
				return null;
			}
			TextBox textBox = designerHost.CreateComponent(typeof(TextBox)) as TextBox;
			textBox.LayerName = LayerName;
			if (!(designerHost.GetDesigner(textBox) is ReportItemDesigner reportItemDesigner))
			{
				return textBox;
			}
			reportItemDesigner.InitializeComponentDefaults();
			return textBox;
		}

		/// <summary>
		/// Wraps a matrix cell's single report item as a grid cell range. It returns null for a
		/// null container, a container with zero or several items, a missing host, or a designer
		/// that is not a ReportItemDesigner. The item is sited first so a designer exists. Only an
		/// item with an empty name gets default initialization, so named items loaded from a report
		/// keep their settings.
		/// </summary>
		private ReportCellRange CreateGridCell(IRdlContainer matrixCell, int startingRow, int rowSpan, int startingColumn, int columnSpan, ReportCellRange.Designation designation)
		{
			if (matrixCell == null)
			{
				return null;
			}
			if (matrixCell.ReportItems.Count != 1)
			{
				return null;
			}
			IDesignerHost designerHost = GetDesignerHost();
			if (designerHost == null)
			{
				return null;
			}
			DesignerUtilities.SiteReportComponent(designerHost, matrixCell.ReportItems[0]);
			if (!(designerHost.GetDesigner(matrixCell.ReportItems[0]) is ReportItemDesigner reportItemDesigner))
			{
				return null;
			}
			if (matrixCell.ReportItems[0].Name.Length == 0)
			{
				reportItemDesigner.InitializeComponentDefaults();
			}
			return new ReportCellRange(reportItemDesigner, startingRow, rowSpan, startingColumn, columnSpan, designation);
		}

		/// <summary>
		/// Same as the full overload, with the Default designation.
		/// </summary>
		private ReportCellRange CreateGridCell(IRdlContainer matrixCell, int startingRow, int rowSpan, int startingColumn, int columnSpan)
		{
			return CreateGridCell(matrixCell, startingRow, rowSpan, startingColumn, columnSpan, ReportCellRange.Designation.Default);
		}

		/// <summary>
		/// A row group header's column index is its grouping index. The cell must lie in the row
		/// header area, or the index may fall outside RowGroupings.
		/// </summary>
		private DynamicColumnsRows GetDynamicRowsForCell(ReportCellRange cell)
		{
			return ReportItem.RowGroupings[cell.FirstColumn].DynamicRows;
		}

		private DynamicColumnsRows GetDynamicColumnsForCell(ReportCellRange cell)
		{
			return ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns;
		}

		/// <summary>
		/// An empty name becomes ColumnGroup plus count+1. The matrix name and an underscore are
		/// prefixed, and spaces are removed from the group part only. Example: "Matrix1" with 2
		/// groupings and no name gives "Matrix1_ColumnGroup3", and "Sales Region" gives
		/// "Matrix1_SalesRegion".
		/// </summary>
		private string GetDefaultColumnGroupName(string groupName)
		{
			if (string.IsNullOrEmpty(groupName))
			{
				groupName = $"ColumnGroup{ReportItem.ColumnGroupings.Count + 1}";
			}
			return ReportItem.Name + "_" + groupName.Replace(" ", string.Empty);
		}

		private string GetDefaultRowGroupName(string groupName)
		{
			if (string.IsNullOrEmpty(groupName))
			{
				groupName = $"RowGroup{ReportItem.RowGroupings.Count + 1}";
			}
			return ReportItem.Name + "_" + groupName.Replace(" ", string.Empty);
		}

		/// <summary>
		/// The group expression also becomes the header text box value, so the header shows the
		/// grouped value. The grouping is returned, not added to the matrix.
		/// </summary>
		private ColumnGrouping CreateColumnGrouping(ExpressionInfo groupExpression, string groupName)
		{
			ColumnGrouping columnGrouping = new ColumnGrouping
			{
				DynamicColumns = 
				{
					Grouping = 
					{
						Name = GetDefaultColumnGroupName(groupName),
						GroupExpressions = { groupExpression }
					}
				}
			};
			TextBox textBox = CreateDefaultCellItem();
			textBox.Value = groupExpression;
			columnGrouping.DynamicColumns.ReportItems.Add(textBox);
			columnGrouping.Height = DesignerCultureService.MatrixCellDefaultHeight;
			return columnGrouping;
		}

		/// <summary>
		/// Row counterpart of CreateColumnGrouping, using the default cell width instead of height.
		/// </summary>
		private RowGrouping CreateRowGrouping(ExpressionInfo groupExpression, string groupName)
		{
			RowGrouping rowGrouping = new RowGrouping
			{
				DynamicRows = 
				{
					Grouping = 
					{
						GroupExpressions = { groupExpression },
						Name = GetDefaultRowGroupName(groupName)
					}
				}
			};
			TextBox textBox = CreateDefaultCellItem();
			textBox.Value = groupExpression;
			rowGrouping.DynamicRows.ReportItems.Add(textBox);
			rowGrouping.Width = DesignerCultureService.MatrixCellDefaultWidth;
			return rowGrouping;
		}

		/// <summary>
		/// Adds one cell with a default text box per existing matrix column, so the new row matches
		/// the current column count.
		/// </summary>
		private MatrixRow CreateMatrixRow()
		{
			MatrixRow matrixRow = new MatrixRow();
			matrixRow.Height = DesignerCultureService.MatrixCellDefaultHeight;
			for (int i = 0; i < ReportItem.MatrixColumns.Count; i++)
			{
				MatrixCell matrixCell = new MatrixCell();
				matrixCell.ReportItems.Add(CreateDefaultCellItem());
				matrixRow.MatrixCells.Add(matrixCell);
			}
			return matrixRow;
		}

		private StaticRowColumn CreateStaticRowColumn()
		{
			return CreateStaticRowColumn(ExpressionInfo.FromString(string.Empty));
		}

		/// <summary>
		/// The label expression becomes the text box value. The parameterless overload passes an
		/// expression built from an empty string.
		/// </summary>
		private StaticRowColumn CreateStaticRowColumn(ExpressionInfo label)
		{
			StaticRowColumn staticRowColumn = new StaticRowColumn();
			TextBox textBox = CreateDefaultCellItem();
			textBox.Value = label;
			staticRowColumn.ReportItems.Add(textBox);
			return staticRowColumn;
		}

		/// <summary>
		/// Returns the first row grouping that has static rows, or null if none does.
		/// </summary>
		private RowGrouping FindStaticRowGroup()
		{
			foreach (RowGrouping rowGrouping in ReportItem.RowGroupings)
			{
				if (rowGrouping.StaticRows != null && rowGrouping.StaticRows.Count > 0)
				{
					return rowGrouping;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first column grouping that has static columns, or null if none does.
		/// </summary>
		private ColumnGrouping FindStaticColumnGroup()
		{
			foreach (ColumnGrouping columnGrouping in ReportItem.ColumnGroupings)
			{
				if (columnGrouping.StaticColumns != null && columnGrouping.StaticColumns.Count > 0)
				{
					return columnGrouping;
				}
			}
			return null;
		}
	}
}
