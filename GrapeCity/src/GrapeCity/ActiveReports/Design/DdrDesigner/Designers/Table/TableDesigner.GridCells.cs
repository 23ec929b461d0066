/*
 * Supplies the table designer's grid behaviour: row header icons, the cell list built on first
 * use, keyboard moves between rows, columns and cells, and building grid rows from report-model
 * rows. InitRowsAndCells uses GetMatrix to find the grid column where each model cell starts. It
 * then registers cells and designer rows at a running row index taken from _rowHeights, so
 * successive calls for different sections append rows in call order. Child offsets add up the
 * sizes of the columns and rows before a cell, and the overlap check visits every table section.
 * StartComponentUpdate and EndComponentUpdate bracket a ComponentUpdate that is exposed through
 * IComponentUpdateProvider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	/// <summary>
	/// Implements a designer of Table component with support of grid UI.
	/// </summary>
	public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner,
		IComponentUpdateProvider, Services.UI.DesignerActionUI.IWizardProvider, IFixedSizeDesigner, IGridDesigner
	{
		/// <summary>
		/// Rows outside any group (GroupNumber 0) get a table header, details or footer icon. Group
		/// rows get a group header icon for Header rows and a group footer icon for every other
		/// section. The group number is drawn only for numbers below 9. A group 0 row whose section
		/// is none of the three falls through to the group icons.
		/// </summary>
		ImageWithText IGridDesigner.GetRowHeaderImage(int rowNumber)
		{
			// A missing row array or an index past the end gives an empty image instead of an
			// exception.
			if (tableRows == null || rowNumber >= tableRows.Length)
				return ImageWithText.Empty;

			if (rowNumber < 0)
				return ImageWithText.Empty;

			var row = this.tableRows[rowNumber];
			if (row.GroupNumber == 0)
			{
				if (row.TableSection == TableSection.Details)
					return new ImageWithText(ImageHelper2.MakeTransparentCopy(CommonResources.tableDetails));
				if (row.TableSection == TableSection.Header)
					return new ImageWithText(ImageHelper2.MakeTransparentCopy(CommonResources.tableHeader));
				if (row.TableSection == TableSection.Footer)
					return new ImageWithText(ImageHelper2.MakeTransparentCopy(CommonResources.tableFooter));
			}

			var groupNumber = Convert.ToString(row.GroupNumber, CultureInfo.InvariantCulture);
			// Example: group 3's header shows "3" at the top right, while group 12's header shows
			// the icon with no text.
			if (row.TableSection == TableSection.Header)
				return new ImageWithText(ImageHelper2.MakeTransparentCopy(CommonResources.groupHeader),
					row.GroupNumber < 9 ? ImageWithText.CombineTextPosition.RightTop : ImageWithText.CombineTextPosition.NoText,
					groupNumber);

			return new ImageWithText(ImageHelper2.MakeTransparentCopy(CommonResources.groupFooter),
				row.GroupNumber < 9 ? ImageWithText.CombineTextPosition.RightBottom : ImageWithText.CombineTextPosition.NoText,
				groupNumber);
		}

		/// <summary>
		/// Built on first access by InitializeGridAdapter, which is expected to fill this.cells.
		/// </summary>
		CellRangeList IGridDesigner.Cells
		{
			get
			{
				if (this.cells == null)
					InitializeGridAdapter();
				return this.cells;
			}
		}

		/// <summary>
		/// Returns false when there is no selection service or nothing is selected, leaving the key
		/// to the caller. Cell selections are moved by the grid UI. Row and column selections are
		/// handled here and report the key as handled, even for keys they ignore.
		/// </summary>
		bool IGridDesigner.MoveSelection(KeyEventArgs e)
		{
			if (SelectionService == null)
				return false;
			GridSelection selection = ((IGridDesigner)this).GetSelection();
			if (selection.Cells != null && selection.Cells.Length != 0)
				return this.gridUI.MoveCellSelection(selection.Cells[0], e);
			if (selection.Rows != null && selection.Rows.Length != 0)
			{
				TableRow row;
				if (e.KeyCode == Keys.Up)
				{
					// Up and Down stop at the first and last row: on row 0, Up reselects row 0.
					row = selection.Rows[0] > 0 ? this.tableRows[selection.Rows[0] - 1] : this.tableRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[1] { row }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Down)
				{
					row = selection.Rows[0] < this.tableRows.Length - 1
						? this.tableRows[selection.Rows[0] + 1]
						: this.tableRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[1] { row }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Right)
				{
					// Right from a row header moves into the row's first cell, but only if that
					// cell has a designer.
					CellRange2 cell = GetFirstRowCell(selection.Rows[0]);
					if (cell != null && cell.Designer != null)
						SelectionService.SetSelectedComponents(new IComponent[1] { cell.Designer.Component }, SelectionTypes.Replace);
				}
				return true;
			}
			if (selection.Columns != null && selection.Columns.Length != 0)
			{
				TableColumn column;
				if (e.KeyCode == Keys.Left)
				{
					column = selection.Columns[0] > 0 ? this.tableColumns[selection.Columns[0] - 1] : this.tableColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[1] { column }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Right)
				{
					column = selection.Columns[0] < this.tableColumns.Length - 1 ? this.tableColumns[selection.Columns[0] + 1] : this.tableColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[1] { column }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == Keys.Down)
				{
					// Down from a column header moves into the column's first cell, again only if
					// it has a designer.
					CellRange2 cell = GetFirstColumnCell(selection.Columns[0]);
					if (cell != null && cell.Designer != null)
						SelectionService.SetSelectedComponents(new IComponent[1] { cell.Designer.Component }, SelectionTypes.Replace);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Appends grid rows for one table section. Each model row becomes a designer TableRow at
		/// index _rowHeights.Count, and its height is appended only after that, so the index grows
		/// by one per row across calls. tableRows must already be large enough to hold every index.
		/// </summary>
		private void InitRowsAndCells(
			IList<GrapeCity.ActiveReports.PageReportModel.TableRow> rows,
			TableSection section,
			Grouping group = null, int parentGroupLevel = 0)
		{
			if (rows == null)
				return;
			if (_rowHeights == null || cells == null)
				return;

			// True when at least one row has cells; when none do, every row is filled with one
			// default cell per table column.
			bool empty = rows.Any(cr => cr.TableCells.Any());
			// The matrix is built before any default cells are added, so for filled rows it stays
			// all null and the second loop registers no duplicates.
			var matrix = GetMatrix(rows, ReportItem.TableColumns.Count);

			foreach (var row in rows.AsIndexed())
			{
				if (!empty)
				{
					for (int i = 0; i < ReportItem.TableColumns.Count; i++)
					{
						GrapeCity.ActiveReports.PageReportModel.TableCell tc = CreateDefaultCell(null);
						row.Item.TableCells.Add(tc);
						cells.Add(tc, _rowHeights.Count, i);
					}
				}

				for (int i = 0; i < ReportItem.TableColumns.Count; i++)
				{
					// Only the position where a spanning cell starts holds it in the matrix; the
					// positions it covers stay null and are not registered.
					var tc = matrix[row.Index, i];
					if (tc != null)
						cells.Add(tc, _rowHeights.Count, i);
				}

				var index = _rowHeights.Count;
				this.tableRows[index] = GetDesignerHost().CreateComponent(typeof(TableRow)) as TableRow;
				this.tableRows[index].Initialize(this, row.Item, section, group, parentGroupLevel, index);
				_rowHeights.Add(row.Item.Height);
			}
		}

		/// <summary>
		/// Places each row's cells at the column where they start, skipping columns still covered
		/// by a row span from above. Cells past tableWidth in a row are ignored. Example with width
		/// 3: row 0 holds A (RowSpan 2) and B (ColSpan 2), giving A at [0,0] and B at [0,1]. In row
		/// 1, column 0 is still covered by A, so that row's first cell C lands at [1,1].
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.TableCell[,] GetMatrix(IList<GrapeCity.ActiveReports.PageReportModel.TableRow> rows, int tableWidth)
		{
			var cells = new GrapeCity.ActiveReports.PageReportModel.TableCell[rows.Count, tableWidth];

			var rowSpans = new int[tableWidth]; // current rowSpans for each column
			var colSpans = new int[tableWidth]; // current colSpans for each column

			for (var i = 0; i < rows.Count; i++) // foreach row
			{
				var row = rows[i];
				int count = row.TableCells.Count;
				int index = 0;
				if (count > tableWidth)
					count = tableWidth;
				for (var j = 0; j < count; j++)
				{
					var tc = row.TableCells[j]; // foreach TableCell in TableRow

					// move to the first free index
					while (rowSpans[index] > 1)
					{
						// Covered column: count one row off the remaining span, then jump over the
						// covering cell's width to the next candidate column.
						rowSpans[index]--;
						index += colSpans[index];
					}

					// Spans are recorded only for cells that reach into later rows; single-row
					// cells leave the counters untouched.
					if (tc.RowSpan > 1)
					{
						colSpans[index] = tc.ColSpan;
						rowSpans[index] = tc.RowSpan;
					}

					cells[i, index] = tc;
					index += tc.ColSpan;
				}

				// Covered columns after the last placed cell are never reached by the while loop,
				// so their span counters are reduced here instead.
				if (index != tableWidth) // a row can have too few columns
				{
					for (int it = index; it < rowSpans.Length; it++)
						rowSpans[it]--;
				}
			}
			return cells;
		}

		/// <summary>
		/// Adds to the base offset the widths of all columns left of the item's cell and the
		/// heights of all rows above it, in twips. For example, column widths of 1440 and 720 twips
		/// move a cell starting at column 2 another 2160 twips right. Items not found in the grid
		/// keep the base offset.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(ReportComponent component)
		{
			var offset = base.GetReportOffsetForChild(component);

			var item = component as ReportItem;
			if (item == null) return offset;

			if (this.cells == null || this.tableColumns == null || this.tableRows == null)
				return offset;
			var cell = this.cells.GetCell(item);
			if (cell == null || this.tableColumns.Length <= cell.FirstColumn || this.tableRows.Length <= cell.FirstRow)
				return offset;

			var w = offset.Width +
					this.tableColumns.Take(cell.FirstColumn).Aggregate(0f, (s, b) => s + b.Width.ToTwips());
			var h = offset.Height +
					this.tableRows.Take(cell.FirstRow).Aggregate(0f, (s, b) => s + b.Height.ToTwips());

			return new SizeF(w, h);
		}

		/// <summary>
		/// Inside a parent grid, size, location and fixed size are not offered for the table; all
		/// other properties follow the base rule.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			return IsParentGrid
				&& (propertyName == nameof(ComponentSize)
				|| propertyName == nameof(ComponentLocation)
				|| propertyName == nameof(FixedSize))
				? false
				: base.IsApplicable(propertyName);
		}

		/// <summary>
		/// Tests sections in this order: table header, details, each group's header and footer,
		/// then the table footer. It returns true at the first overlap.
		/// </summary>
		protected internal override bool IsItemOverlapped(ReportItem reportItem)
		{
			if (reportItem == null)
				return false;

			if (AreComponentsOverlapped(this.ReportItem.Header, reportItem) ||
				AreComponentsOverlapped(this.ReportItem.Details, reportItem))
				return true;

			if (this.ReportItem.TableGroups != null)
			{
				foreach (var item in this.ReportItem.TableGroups)
				{
					if (AreComponentsOverlapped(item.Header, reportItem) ||
						AreComponentsOverlapped(item.Footer, reportItem))
						return true;
				}
			}

			return AreComponentsOverlapped(this.ReportItem.Footer, reportItem);
		}

		#region ComponentUpdate

		ComponentUpdate IComponentUpdateProvider.ComponentUpdate
		{
			get { return _componentUpdate; }
		}

		private void StartComponentUpdate()
		{
			_componentUpdate = new ComponentUpdate(Component);
		}

		/// <summary>
		/// Must follow StartComponentUpdate, since the field is null otherwise; clearing it makes
		/// the provider property report no update in progress.
		/// </summary>
		private void EndComponentUpdate()
		{
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}
		#endregion ComponentUpdate
	}
}
