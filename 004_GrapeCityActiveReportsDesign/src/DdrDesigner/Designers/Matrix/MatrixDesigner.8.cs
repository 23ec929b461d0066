/*
 * Builds and sizes the design-time grid behind a matrix report item. InitializeGridData turns the
 * item's column groupings, row groupings, data rows, data columns and subtotals into row and
 * column components and positioned cells. It records one length per grid row in _rowHeights and
 * one per grid column in _columnWidths. UpdateGridAdapter later reconciles those lists with the
 * item's stored size, the displayed size and any parent grid cell, enforces minimums, and writes
 * the lengths back to the components and to ActualComponentSize. IncreaseRowHeightInternal edits
 * one row plus the trailing list entry, and GetUIContext picks a command context from the
 * selection.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Components;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.Grid;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.Matrix;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Interactivity;
using GrapeCity.ActiveReports.Design.Win.Internal.Interactivity.Glyphs;
using GrapeCity.ActiveReports.Design.Win.Internal.Matrix.Wizard;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Sparkline;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Rendering.Matrix;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	internal sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		/// <summary>
		/// Grid rows run as one header row per column grouping, then one per data row, then
		/// optional subtotal rows; grid columns run as one per row grouping, then one per data
		/// column, then optional subtotal columns. The Add calls pass the item, then row, row span,
		/// column and column span. Example: one grouping each way with one data row and column
		/// gives the corner at (0,0), the column group at row 0 column 1, the row group at row 1
		/// column 0, and the data cell at (1,1).
		/// </summary>
		private void InitializeGridData()
		{
			IDesignerHost host = this.GetDesignerHost();
			this.DisposeCellSubtotals();
			this.cells = new MatrixDesigner.MatrixCells(this);
			this._columnWidths = new List<Length>();
			this._rowHeights = new List<Length>();
			// Counts are read before the old components are disposed; they size the new arrays,
			// and the subtotal branches below add a component only while an index is still below
			// them.
			int num = this.GetNumberOfRows();
			int num2 = this.GetNumberOfColumns();
			this.DisposeRowsAndColumns();
			// The notification goes to the first old row, which _matrixRows still references until
			// the new array replaces it.
			if (this._matrixRows != null && this._matrixRows.Length > 0)
			{
				((IComponentChangeService)host).OnComponentChanged(this._matrixRows[0], null, null, null);
			}
			this._matrixRows = new MatrixRow[num];
			this._matrixColumns = new MatrixColumn[num2];
			int num3 = 0;
			int row = 0;
			int num4 = 0;
			// zero accumulates the total data column width and zero2 the total data row height;
			// these become the size of any subtotal column or row added below.
			Length zero = this.DesignerCultureService.ZeroLength;
			Length zero2 = this.DesignerCultureService.ZeroLength;
			// Each column grouping adds one header row, so row ends equal to the number of column
			// groupings and becomes the corner's row span.
			foreach (ColumnGrouping columnGrouping in this.ReportItem.ColumnGroupings)
			{
				this._matrixRows[num4] = host.CreateComponent(typeof(MatrixRow)) as MatrixRow;
				this._matrixRows[num4].Initialize(this.ReportItem, columnGrouping, num4);
				num4++;
				this._rowHeights.Add(columnGrouping.Height);
				row++;
			}
			foreach (PageReportModel.MatrixRow matrixRow in this.ReportItem.MatrixRows)
			{
				this._matrixRows[num4] = (host.CreateComponent(typeof(MatrixRow)) as MatrixRow);
				this._matrixRows[num4].Initialize(this.ReportItem, matrixRow, num4);
				num4++;
				this._rowHeights.Add(matrixRow.Height);
				zero2 += matrixRow.Height;
			}
			int num5 = 0;
			// Each row grouping adds one header column, so num3 ends as the corner's column span.
			foreach (RowGrouping rowGrouping in this.ReportItem.RowGroupings)
			{
				this._matrixColumns[num5] = (host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn);
				this._matrixColumns[num5].Initialize(this.ReportItem, rowGrouping, num5);
				num5++;
				this._columnWidths.Add(rowGrouping.Width);
				num3++;
			}
			foreach (PageReportModel.MatrixColumn matrixColumn in this.ReportItem.MatrixColumns)
			{
				this._matrixColumns[num5] = (host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn);
				this._matrixColumns[num5].Initialize(this.ReportItem, matrixColumn, num5);
				num5++;
				this._columnWidths.Add(matrixColumn.Width);
				zero += matrixColumn.Width;
			}
			this.cells.Add(this.ReportItem.Corner, 0, row, 0, num3);
			// num6 is the grid row being filled; it advances per column grouping here and then
			// continues through the data rows further down.
			int num6 = 0;
			foreach (ColumnGrouping columnGrouping2 in this.ReportItem.ColumnGroupings)
			{
				DynamicColumns dynamicColumns = columnGrouping2.DynamicColumns;
				// Static columns take one grid column each, starting right after the row grouping
				// header columns.
				if (columnGrouping2.StaticColumns != null && columnGrouping2.StaticColumns.Count > 0)
				{
					int count = columnGrouping2.StaticColumns.Count;
					for (int i = 0; i < count; i++)
					{
						this.cells.Add(columnGrouping2.StaticColumns[i], num6, 1, i + this.ReportItem.RowGroupings.Count, 1);
					}
				}
				else
				{
					if (dynamicColumns == null)
					{
						continue;
					}
					// A dynamic column group spans every data column.
					this.cells.Add(dynamicColumns, num6, 1, this.ReportItem.RowGroupings.Count, this.ReportItem.MatrixColumns.Count);
					if (dynamicColumns.Subtotal != null && dynamicColumns.Subtotal.ReportItems.Count > 0)
					{
						// The subtotal column is appended after the data columns with their
						// combined width, and its cell goes in the last created column, num5 - 1.
						if (num5 < num2)
						{
							this._matrixColumns[num5] = (host.CreateComponent(typeof(MatrixColumn)) as MatrixColumn);
							this._matrixColumns[num5].Initialize(this.ReportItem, num5);
							num5++;
							this._columnWidths.Add(zero);
						}
						GridCell gridCell = this.CreateGridCell(dynamicColumns.Subtotal, num6, 1, num5 - 1, 1);
						MatrixSubtotal matrixSubtotal = host.CreateComponent(typeof(MatrixSubtotal)) as MatrixSubtotal;
						matrixSubtotal.Initialize(this.ReportItem, dynamicColumns.Subtotal);
						gridCell.DesignatedItem = matrixSubtotal;
						gridCell.CellDesignation = GridCell.Designation.Subtotal;
						this.cells.Add(gridCell);
					}
				}
				num6++;
			}
			// num7 is the grid column being filled for row groupings; afterwards it marks the
			// first data column.
			int num7 = 0;
			foreach (RowGrouping rowGrouping2 in this.ReportItem.RowGroupings)
			{
				DynamicRows dynamicRows = rowGrouping2.DynamicRows;
				// Static rows take one grid row each, stacked below the column grouping header
				// rows.
				if (rowGrouping2.StaticRows != null && rowGrouping2.StaticRows.Count > 0)
				{
					int count2 = rowGrouping2.StaticRows.Count;
					for (int j = 0; j < count2; j++)
					{
						this.cells.Add(rowGrouping2.StaticRows[j], j + this.ReportItem.ColumnGroupings.Count, 1, num7, 1);
					}
				}
				else
				{
					if (dynamicRows == null)
					{
						continue;
					}
					// A dynamic row group spans every data row.
					this.cells.Add(dynamicRows, this.ReportItem.ColumnGroupings.Count, this.ReportItem.MatrixRows.Count, num7, 1);
				}
				num7++;
			}
			// Each data row takes the next grid row num6, and its cells run across from the first
			// data column.
			foreach (PageReportModel.MatrixRow matrixRow2 in this.ReportItem.MatrixRows)
			{
				int num9 = num7;
				foreach (MatrixCell cell in matrixRow2.MatrixCells)
				{
					this.cells.Add(cell, num6, 1, num9, 1);
					num9++;
				}
				num6++;
			}
			// Subtotal rows go after all data rows, one per row grouping whose dynamic rows have a
			// non-empty subtotal, each with the combined data row height; num7 again tracks that
			// grouping's column.
			if (this.GetHasSubtotalRow())
			{
				num7 = 0;
				foreach (RowGrouping rowGrouping3 in this.ReportItem.RowGroupings)
				{
					DynamicRows dynamicRows2 = rowGrouping3.DynamicRows;
					if (dynamicRows2 != null && dynamicRows2.Subtotal != null && dynamicRows2.Subtotal.ReportItems.Count > 0)
					{
						if (num4 < num)
						{
							this._matrixRows[num4] = (host.CreateComponent(typeof(MatrixRow)) as MatrixRow);
							this._matrixRows[num4].Initialize(this.ReportItem, num4);
							num4++;
							this._rowHeights.Add(zero2);
						}
						GridCell gridCell2 = this.CreateGridCell(dynamicRows2.Subtotal, num4 - 1, 1, num7, 1);
						MatrixSubtotal matrixSubtotal2 = host.CreateComponent(typeof(MatrixSubtotal)) as MatrixSubtotal;
						matrixSubtotal2.Initialize(this.ReportItem, dynamicRows2.Subtotal);
						gridCell2.DesignatedItem = matrixSubtotal2;
						gridCell2.CellDesignation = GridCell.Designation.Subtotal;
						this.cells.Add(gridCell2);
					}
					num7++;
				}
			}
		}

    /// <summary>
    /// Rebuilds _columnWidths and _rowHeights from the report model when the stored size no longer
    /// matches the displayed size or a parent grid cell, then raises lengths to their minimums and,
    /// when allowed, pushes them to the components. With resizeMatrixItem, the new total comes from
    /// the displayed size instead of the item's stored size; resizeParent suppresses the rebuild so
    /// the current lists are kept.
    /// </summary>
    private void UpdateGridAdapter(bool resizeMatrixItem, bool resizeParent)
    {
      Length zero = this.DesignerCultureService.ZeroLength;
      Length delta;
      int count;
      Length totalWidth = zero;
      // The current total is the list sum only when resizing; otherwise, or when that sum is zero,
      // the item's stored width is used.
      if (resizeMatrixItem && this._columnWidths != null)
        totalWidth = this._columnWidths.Aggregate(totalWidth, (sum, value) => sum + value);
      if (totalWidth == zero)
        totalWidth = this.ReportItem.Width;
      Length parentWidth = Length.Empty;
      Length parentHeight;
      bool forceUpdate = false;
      if (this.IsParentGrid)
        this.GetParentCellSize(out parentWidth, out parentHeight);
      // dataColumnsWidth totals only the data columns, without header columns, for comparison with
      // a parent cell.
      Length dataColumnsWidth = Length.Empty;
      for (int i = 0; i < this.ReportItem.MatrixColumns.Count; i++)
        dataColumnsWidth = dataColumnsWidth + this.ConversionService.CalculateWidth(this.ReportItem.Width, this.ActualComponentSize.Width, this.ReportItem.MatrixColumns[i].Width, resizeMatrixItem);
      // Rebuild order: row grouping widths, then data columns, leaving out the last data column
      // unless a subtotal column exists, then one remainder entry that absorbs whatever width is
      // left. Example: if the conversions yield a 5in total, a 1in grouping and 2in, 2in data
      // columns with no subtotal, the fixed part is 3in and the list becomes [1, 2, 2].
      if (!resizeParent && (this.ConversionService.ToDisplayWidth(totalWidth) != this.ActualComponentSize.Width || this.IsParentGrid && parentWidth != this.ReportItem.Width))
      {
        this._columnWidths = new List<Length>();
        Length fixedWidth = zero;
        Length width;
        foreach (RowGrouping rowGrouping in this.ReportItem.RowGroupings)
        {
          width = this.ConversionService.CalculateWidth(this.ReportItem.Width, this.ActualComponentSize.Width, rowGrouping.Width, resizeMatrixItem);
          this._columnWidths.Add(width);
          fixedWidth += width;
        }
        count = this.ReportItem.MatrixColumns.Count;
        if (!this.GetHasSubtotalColumn())
          count--;
        for (int j = 0; j < count; j++)
        {
          width = this.ConversionService.CalculateWidth(this.ReportItem.Width, this.ActualComponentSize.Width, this.ReportItem.MatrixColumns[j].Width, resizeMatrixItem);
          this._columnWidths.Add(width);
          fixedWidth += width;
        }
        if (this.IsParentGrid)
        {
          delta = parentWidth - fixedWidth;
          // When the parent cell is narrower than the data columns, every rebuilt width is scaled
          // by parentWidth / dataColumnsWidth (for example, 3in / 4in = 0.75), and the remainder
          // is recomputed from the scaled sum.
          if (parentWidth.ToTwips() < dataColumnsWidth.ToTwips())
          {
            float scale = parentWidth.ToTwips() / dataColumnsWidth.ToTwips();
            Length scaledWidth = Length.Empty;
            for (int k = 0; k < this._columnWidths.Count; k++)
            {
              Length columnWidth = this._columnWidths[k];
              columnWidth = Length.FromTwips(columnWidth.ToTwips() * scale, columnWidth.OriginalUnit);
              this._columnWidths[k] = columnWidth;
              scaledWidth += columnWidth;
            }
            delta = parentWidth - scaledWidth;
          }
          // Inside a parent grid, the component widths are pushed and a change notification is
          // raised further down.
          forceUpdate = true;
        }
        else
        {
          Length designWidth = this.ConversionService.DisplayXToDesignX(this.ActualComponentSize.Width, totalWidth.OriginalUnit);
          delta = (resizeMatrixItem ? designWidth : this.ReportItem.Width) - fixedWidth;
        }
        // A negative remainder is clamped so the trailing entry never goes below zero.
        if (delta < zero)
          delta = zero;
        this._columnWidths.Add(delta);
      }
      else if (this.IsParentGrid && parentWidth.ToTwips() != dataColumnsWidth.ToTwips())
      {
        forceUpdate = true;
      }
      Length totalHeight = zero;
      if (resizeMatrixItem && this._rowHeights != null)
        totalHeight = this._rowHeights.Aggregate(totalHeight, (sum, value) => sum + value);
      if (totalHeight == zero)
        totalHeight = this.ReportItem.Height;
      // Heights follow the same rebuild with column groupings, data rows and a remainder row, but
      // without any parent-grid scaling.
      if (!resizeParent && this.ConversionService.ToDisplayHeight(totalHeight) != this.ActualComponentSize.Height)
      {
        this._rowHeights = new List<Length>();
        Length fixedHeight = zero;
        Length height;
        foreach (ColumnGrouping columnGrouping in this.ReportItem.ColumnGroupings)
        {
          height = this.ConversionService.CalculateHeight(this.ReportItem.Height, this.ActualComponentSize.Height, columnGrouping.Height, resizeMatrixItem);
          this._rowHeights.Add(height);
          fixedHeight += height;
        }
        count = this.ReportItem.MatrixRows.Count;
        if (!this.GetHasSubtotalRow())
          count--;
        for (int j = 0; j < count; j++)
        {
          height = this.ConversionService.CalculateHeight(this.ReportItem.Height, this.ActualComponentSize.Height, this.ReportItem.MatrixRows[j].Height, resizeMatrixItem);
          this._rowHeights.Add(height);
          fixedHeight += height;
        }
        Length designHeight = this.ConversionService.DisplayYToDesignY(this.ActualComponentSize.Height, totalHeight.OriginalUnit);
        delta = (resizeMatrixItem ? designHeight : this.ReportItem.Height) - fixedHeight;
        if (delta < zero)
          delta = zero;
        this._rowHeights.Add(delta);
      }
      // The minimum loops index the lists by component position, so each list needs at least as
      // many entries as there are components. Every raise up to a minimum is added to the
      // shortage.
      Length[] minWidths = new Length[this._matrixColumns.Length];
      Length[] minHeights = new Length[this._matrixRows.Length];
      Length widthShortage = zero;
      Length heightShortage = zero;
      for (int i = 0; i < minWidths.Length; i++)
      {
        minWidths[i] = this._matrixColumns[i].GetMinWidth();
        if (!(this._columnWidths[i] >= minWidths[i]))
        {
          widthShortage += minWidths[i] - this._columnWidths[i];
          this._columnWidths[i] = minWidths[i];
        }
      }
      for (int i = 0; i < minHeights.Length; i++)
      {
        minHeights[i] = this._matrixRows[i].GetMinHeight();
        if (!(this._rowHeights[i] >= minHeights[i]))
        {
          heightShortage += minHeights[i] - this._rowHeights[i];
          this._rowHeights[i] = minHeights[i];
        }
      }
      // The shortage is then taken back from the first columns above their minimum, in order, so
      // the total is kept where possible. Example: widths [0.5, 3, 1] with minimums of 1 become
      // [1, 3, 1] with a 0.5 shortage, then [1, 2.5, 1].
      if (DesignerHelper.ApproxGreater(widthShortage, Length.Zero))
      {
        for (int i = 0; i < minWidths.Length; i++)
        {
          if (!(this._columnWidths[i] <= minWidths[i]))
          {
            this._columnWidths[i] -= widthShortage;
            if (this._columnWidths[i] >= minWidths[i])
              break;
            // A column that cannot cover the whole shortage stops at its minimum, and the rest
            // carries over to the next column.
            widthShortage = minWidths[i] - this._columnWidths[i];
            this._columnWidths[i] = minWidths[i];
          }
        }
      }
      // Rows get the same redistribution as columns.
      if (DesignerHelper.ApproxGreater(heightShortage, Length.Zero))
      {
        for (int i = 0; i < minHeights.Length; i++)
        {
          if (!(this._rowHeights[i] <= minHeights[i]))
          {
            this._rowHeights[i] -= heightShortage;
            if (this._rowHeights[i] >= minHeights[i])
              break;
            heightShortage = minHeights[i] - this._rowHeights[i];
            this._rowHeights[i] = minHeights[i];
          }
        }
      }
      // Components are updated when not resizing, when forced, or when the control glyph's
      // behavior refuses to move it. Math.Min keeps each loop inside both the component array and
      // the length list, which can differ in length.
      if (!resizeMatrixItem | forceUpdate || this.ControlGlyph != null && this.ControlGlyph.Behavior != null && !this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
      {
        int limit = Math.Min(this._matrixColumns.Length, this._columnWidths.Count);
        for (int i = 0; i < limit; i++)
          this._matrixColumns[i].SetWidth(this._columnWidths[i]);
        limit = Math.Min(this._matrixRows.Length, this._rowHeights.Count);
        for (int i = 0; i < limit; i++)
          this._matrixRows[i].SetHeight(this._rowHeights[i]);
        if (forceUpdate)
          this.NotificationService.ForceOnComponentsChanged(this, this.NotificationService.EmptyComponentChangedEventArgs);
      }
      // The displayed size is assigned from the summed lists even when the components were not
      // updated.
      Length columnsWidth = this._columnWidths.Aggregate(zero, (sum, value) => sum + value);
      Length rowsHeight = this._rowHeights.Aggregate(zero, (sum, value) => sum + value);
      this.ActualComponentSize = new Size(this.ConversionService.ToDisplayWidth(columnsWidth), this.ConversionService.ToDisplayHeight(rowsHeight));
    }

    /// <summary>
    /// Outside an undo, the getter returns the designer's own Size; during an undo it returns the
    /// stored size, falling back to Size while none is stored. The setter keeps the given value
    /// only during an undo and otherwise stores the current Size.
    /// </summary>
    private Size ActualComponentSize
    {
      get
      {
        if (!this.UndoService.UndoInProgress || this._actualComponentSize.IsEmpty)
          return base.Size;
        return this._actualComponentSize;
      }
      set => this._actualComponentSize = this.UndoService.UndoInProgress ? value : base.Size;
    }

    /// <summary>
    /// Checks run in a fixed order. An empty grid selection gives the matrix context, and a
    /// selected row or column component comes next. The cell kind is then tested as dynamic row
    /// group, dynamic column group, static row group and static column group, and any other cell
    /// gets the plain cell context.
    /// </summary>
    Guid IGridAdapter.GetUIContext()
    {
      if (((IGridAdapter)this).GetSelection().IsEmpty)
      {
        return DesignUIContexts.MatrixUIContext;
      }
      if (this.SelectionService.PrimarySelection is MatrixRow)
      {
        return DesignUIContexts.MatrixRowUIContext;
      }
      if (this.SelectionService.PrimarySelection is MatrixColumn)
      {
        return DesignUIContexts.MatrixColumnUIContext;
      }
      if (this.IsDynamicRowGroupCell())
      {
        return DesignUIContexts.MatrixDynaRowGroupUIContext;
      }
      if (this.IsDynamicColumnGroupCell())
      {
        return DesignUIContexts.MatrixDynaColumnGroupUIContext;
      }
      if (this.IsStaticRowGroupCell())
      {
        return DesignUIContexts.MatrixStaticRowGroupUIContext;
      }
      return this.IsStaticColumnGroupCell() ? DesignUIContexts.MatrixStaticColumnGroupUIContext : DesignUIContexts.MatrixCellUIContext;
    }

    /// <summary>
    /// Changes one row by deltaHeight, never going below the larger of trailingCellHeightIncrease
    /// and the grid's minimum cell height, and copies the result into _rowHeights. Nothing happens
    /// when the index does not map to a MatrixRow.
    /// </summary>
    private void IncreaseRowHeightInternal(int rowIndex, Length deltaHeight, Length trailingCellHeightIncrease)
    {
      if (!(((IGridAdapter)this).GetComponentForRow(rowIndex) is MatrixRow componentForRow))
        return;
      Length height1 = this.DesignerCultureService.GridUIMinCellSize.Height;
      Length length = trailingCellHeightIncrease > height1 ? trailingCellHeightIncrease : height1;
      bool flag = false;
      // When the list holds an entry beyond the header and data rows, and rowIndex is a data row
      // other than the last entry, the change is shared with that last entry. With a non-negative
      // trailing increase the delta is halved, so 1in gives 0.5in to the row and 0.5in to the last
      // entry; otherwise both get the full delta.
      if (this._rowHeights.Count > this.ReportItem.MatrixRows.Count + this.ReportItem.ColumnGroupings.Count && rowIndex >= this.ReportItem.ColumnGroupings.Count && rowIndex < this._rowHeights.Count - 1)
      {
        if (trailingCellHeightIncrease >= Length.Zero)
          deltaHeight = Length.FromTwips(deltaHeight.ToTwips() / 2f, deltaHeight.OriginalUnit);
        flag = true;
      }
      Length height2 = componentForRow.Height + deltaHeight;
      componentForRow.SetHeight(height2 < length ? length : height2);
      // For an index outside _rowHeights the list is left alone, although the component has
      // already been resized.
      if (this._rowHeights == null || rowIndex < 0 || rowIndex >= this._rowHeights.Count)
        return;
      this._rowHeights[rowIndex] = componentForRow.Height;
      if (!flag)
        return;
      // Only the trailing list entry changes here; no component height is set for it.
      Length height3 = this._rowHeights[this._rowHeights.Count - 1] + deltaHeight;
      this._rowHeights[this._rowHeights.Count - 1] = height3;
    }
  }
}
