/*
 * Connects a table report item to the grid designer interface. It works out which cells, rows and
 * columns are selected and picks a UI context from that selection. It resizes rows and columns
 * with a lower size limit and copies each new size into the cached height and width lists. It also
 * puts report items or dropped data fields into cells. Cell assignment and data drops run between
 * StartTransaction and EndTransaction. After a cell's item is replaced, ReinitializeRowAndColumn
 * rebuilds the row and column components under their old site names. The RowHeights and
 * ColumnWidths getters build their lists through InitializeGridAdapter on first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using Point = System.Drawing.Point;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	partial class TableDesigner : GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner
	{
		#region IGridDesigner members

		/// <summary>
		/// Rebuilds the TableColumn at the region's first column and the TableRow at its first row.
		/// Each old component is destroyed and a new one is created under the same site name. The
		/// new one is initialized with the model objects read from the old one first: the column
		/// model, or the row model, section, grouping, group number and index. Those values are
		/// captured before DestroyComponent, which removes the old component. An index that is
		/// negative or past the array end leaves that axis untouched.
		/// </summary>
		private void ReinitializeRowAndColumn(GrapeCity.ActiveReports.Design.Win.Internal.CellRegion clickedCell)
		{
			var host = GetDesignerHost();
			if (clickedCell == null || host == null)
			{
				return;
			}
			if (clickedCell.FirstColumn >= 0)
			{
				// rearrange TableColumn components
				if (clickedCell.FirstColumn < this.tableColumns.Length)
				{
					GrapeCity.ActiveReports.PageReportModel.TableColumn reportItem = this.tableColumns[clickedCell.FirstColumn].Column;
					string name = this.tableColumns[clickedCell.FirstColumn].Site.Name;
					host.DestroyComponent(this.tableColumns[clickedCell.FirstColumn]);
					this.tableColumns[clickedCell.FirstColumn] = host.CreateComponent(typeof(TableColumn), name) as TableColumn;
					this.tableColumns[clickedCell.FirstColumn].Initialize(this.ReportItem, reportItem);
				}
			}
			if (clickedCell.FirstRow >= 0)
			{
				// rearrange TableRow components
				if (clickedCell.FirstRow < this.tableRows.Length)
				{
					GrapeCity.ActiveReports.PageReportModel.TableRow reportItem = this.tableRows[clickedCell.FirstRow].Row;
					int groupNumber = this.tableRows[clickedCell.FirstRow].GroupNumber;
					TableSection tableSection = this.tableRows[clickedCell.FirstRow].TableSection;
					GrapeCity.ActiveReports.PageReportModel.Grouping grouping = this.tableRows[clickedCell.FirstRow].Grouping;
					string name = this.tableRows[clickedCell.FirstRow].Site.Name;
					host.DestroyComponent(this.tableRows[clickedCell.FirstRow]);
					this.tableRows[clickedCell.FirstRow] = host.CreateComponent(typeof(TableRow), name) as TableRow;
					this.tableRows[clickedCell.FirstRow].Initialize(this, reportItem, tableSection, grouping, groupNumber, clickedCell.FirstRow);
				}
			}
		}

		/// <summary>
		/// Describes current selection in grid
		/// </summary>
		Guid GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.GetUIContext()
		{
			// Checks run in order, and the first match wins. An empty selection gives the table
			// context. Next, a primary selection that is a row or column component gives that
			// context. Otherwise the cells decide, by merged versus single and by simple item
			// versus container. Example: a primary TextItem in a region spanning columns 1–2 gives
			// MergedTableCellUIContext.
			var selection = (this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetSelection();
			if (selection.IsEmpty)
            {
				return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.TableUIContext;
			}

            if (SelectionService.PrimarySelection is TableRow)
            {
	            return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.TableRowUIContext;
			}

            if (SelectionService.PrimarySelection is TableColumn)
            {
	            return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.TableColumnUIContext;
			}

            bool hasMergedCells = false;
			// A region counts as merged when it spans more than one row or column. The scan stops
			// at the first such region.
			foreach (GrapeCity.ActiveReports.Design.Win.Internal.CellRegion pos in selection.Cells)
			{
				if (pos.FirstColumn != pos.LastColumn || pos.FirstRow != pos.LastRow)
				{
					hasMergedCells = true;
					break;
				}
			}

			// Only TextItem and CustomReportItem count as simple items; any other primary
			// selection takes the container contexts.
			var isSimpleItem = SelectionService.PrimarySelection is TextItem || SelectionService.PrimarySelection is CustomReportItem;
            if (hasMergedCells)
            {
	            if (!isSimpleItem)
	            {
		            return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.MergedContainerTableCellUIContext;
	            }

	            return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.MergedTableCellUIContext;
            }
            if (!isSimpleItem)
            {
                return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.ContainerTableCellUIContext;
            }

            return GrapeCity.ActiveReports.Design.Win.Internal.UIContexts.TableCellUIContext;
		}

		/// <summary>
		/// A cell is selected when its designer's component is selected. Row and column indices are
		/// found by testing each row and column component against the selection service, up to the
		/// RowHeights and ColumnWidths counts. Reading those counts may first build the cached
		/// lists. dataRegions stays null unless IsFplReport holds for the component.
		/// </summary>
		GrapeCity.ActiveReports.Design.Win.Internal.CellSelection GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.GetSelection()
		{
			var cells = new List<GrapeCity.ActiveReports.Design.Win.Internal.CellRegion>();
			foreach (GrapeCity.ActiveReports.Design.Win.Internal.CellRegion cell in (this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).Cells)
			{
				if (cell != null && cell.Designer != null && cell.Designer.Component != null && SelectionService.GetComponentSelected(cell.Designer.Component))
				{
					cells.Add(cell);
				}
			}

			var columns = new List<int>();
			for (int i = 0; i < (this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).ColumnWidths.Count; i++)
			{
				if (SelectionService.GetComponentSelected((this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForColumn(i)))
				{
					columns.Add(i);
				}
			}
			var rows = new List<int>();
			for (int i = 0; i < (this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).RowHeights.Count; i++)
            {
				if (SelectionService.GetComponentSelected((this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForRow(i)))
				{
					rows.Add(i);
				}
			}
			List<GrapeCity.ActiveReports.Design.Win.Internal.CellRegion> dataRegions = null;
			if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(Component))
			{
				// select data regions and items inside
				var columnCells = columns.SelectMany(column => tableRows.Select((c, r) => this.cells.GetCell(r, column)).Where(d => d != null));
				var rowCells = rows.SelectMany(row => tableColumns.Select((c, i) => this.cells.GetCell(row, i)).Where(d => d != null));
				var mergedCells = new List<GrapeCity.ActiveReports.Design.Win.Internal.CellRegion>(cells);
				mergedCells.AddRange(columnCells);
				mergedCells.AddRange(rowCells);
				dataRegions = mergedCells
					.Distinct()
					.Where(a => GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDataRegionEx(a.Designer.ReportItem))
					.ToList();
			}

			return new GrapeCity.ActiveReports.Design.Win.Internal.CellSelection(cells, rows, columns, dataRegions);
		}

		#region RowsHeight

		/// <summary>
		/// Adds delta to the row height, with a floor at the larger of minTotalHeight and the
		/// grid's minimum cell height. Example: height 10, delta −8 and floor 3 give 3. A row index
		/// with no TableRow is ignored.
		/// </summary>
		private void IncreaseRowHeightInternal(int rowNumber, GrapeCity.ActiveReports.PageReportModel.Length delta,
			GrapeCity.ActiveReports.PageReportModel.Length minTotalHeight)
		{
			if (!((this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForRow(rowNumber) is TableRow row))
			{
				return;
			}

			var minHeight = minTotalHeight > DesignerCultureService.GridUIMinCellSize.Height
				? minTotalHeight
				: DesignerCultureService.GridUIMinCellSize.Height;
			var height = row.Height + delta;
			row.SetHeight(height < minHeight ? minHeight : height);

			// RowHeights returns this cache, so it has to match the component's new height.
			if (_rowHeights != null && rowNumber >= 0 && rowNumber < _rowHeights.Count)
			{
				_rowHeights[rowNumber] = row.Height;
			}
		}

    /// <summary>
    /// Has two paths. In a parent grid, with the width cache present, the set is passed to
    /// ResizeColumnsRowsSet, along with callbacks that fetch a row, read its height and resize one
    /// row. Otherwise each row is resized on its own, with a floor from its own GetMinHeight or
    /// minTotalHeight, whichever is larger.
    /// </summary>
    void GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.IncreaseRowsHeight(ICollection rows, GrapeCity.ActiveReports.PageReportModel.Length delta, GrapeCity.ActiveReports.PageReportModel.Length minTotalHeight)
    {
      if (rows == null || rows.Count == 0)
      {
        return;
      }

      if (IsParentGrid && _columnWidths != null)
      {
        Func<int, GridRowColumn> selectRow =
            n => (this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForRow(n) as TableRow;
        Func<GridRowColumn, GrapeCity.ActiveReports.PageReportModel.Length> getOriginalHeight =
            p => p is TableRow row ? row.Height : GrapeCity.ActiveReports.PageReportModel.Length.Empty;
        var minRowHeight = minTotalHeight > DesignerCultureService.GridUIMinCellSize.Height
            ? minTotalHeight
            : DesignerCultureService.GridUIMinCellSize.Height;

        var rStart = rows.Cast<int>().Min();
        var rEnd = rows.Cast<int>().Max();
        // A set reaching past the cached rows ends the call with nothing resized.
        if (rEnd >= _rowHeights.Count)
          return;
        // Shrinking a set that ends at the last row but does not start at row 0 passes true. A set
        // ending before the last row passes false. Any other set ending at the last row changes
        // nothing. Example: with 4 rows, {2,3} and a negative delta takes the first branch, while
        // {0,1,2,3} resizes nothing.
        if (rEnd == _rowHeights.Count - 1 && rStart > 0 && delta.ToTwips() < 0)
          GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ResizeColumnsRowsSet(rows, delta, minTotalHeight, minRowHeight,
              true, selectRow, getOriginalHeight, IncreaseRowHeightInternal);
        else if (rEnd < _rowHeights.Count - 1)
          GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ResizeColumnsRowsSet(rows, delta, minTotalHeight, minRowHeight,
              false, selectRow, getOriginalHeight, IncreaseRowHeightInternal);
      }
      else
      {
        foreach (int rowNumber in rows)
        {
          if (!((this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForRow(rowNumber) is TableRow row))
          {
            // The first index without a TableRow ends the whole loop. Rows already handled keep
            // their new heights, and later rows are left unchanged.
            return;
          }

          var rowMinWidth = row.GetMinHeight();
          IncreaseRowHeightInternal(rowNumber, delta, rowMinWidth > minTotalHeight ? rowMinWidth : minTotalHeight);
        }
      }
    }

		#endregion

		#region ColumnsWidth

		/// <summary>
		/// Width version of IncreaseRowHeightInternal. The width has a floor at the larger of
		/// minTotalWidth and the grid's minimum cell width, and the result is copied into
		/// _columnWidths when the index is in range.
		/// </summary>
		private void IncreaseColumnsWidthInternal(int columnNumber, GrapeCity.ActiveReports.PageReportModel.Length delta,
			GrapeCity.ActiveReports.PageReportModel.Length minTotalWidth)
		{
			if (!((this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForColumn(columnNumber) is TableColumn column))
			{
				return;
			}

			var minWidth = minTotalWidth > DesignerCultureService.GridUIMinCellSize.Width
				? minTotalWidth
				: DesignerCultureService.GridUIMinCellSize.Width;
			var width = column.Width + delta;
			column.SetWidth(width < minWidth ? minWidth : width);

			if (_columnWidths != null && columnNumber >= 0 && columnNumber < _columnWidths.Count)
			{
				_columnWidths[columnNumber] = column.Width;
			}
		}

    /// <summary>
    /// Column version of IncreaseRowsHeight, with the same branch rules applied to the column
    /// indices and the _columnWidths count.
    /// </summary>
    void GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.IncreaseColumnsWidth(ICollection columns, GrapeCity.ActiveReports.PageReportModel.Length delta, GrapeCity.ActiveReports.PageReportModel.Length minTotalWidth)
    {
      if (columns == null || columns.Count == 0)
      {
        return;
      }

      if (IsParentGrid && _columnWidths != null)
      {
        Func<int, GridRowColumn> selectRow =
            n => (this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForColumn(n) as TableColumn;
        Func<GridRowColumn, GrapeCity.ActiveReports.PageReportModel.Length> getOriginalHeight =
            p => p is TableColumn column ? column.Width : GrapeCity.ActiveReports.PageReportModel.Length.Empty;
        var minColumnWidth = minTotalWidth > DesignerCultureService.GridUIMinCellSize.Width
            ? minTotalWidth
            : DesignerCultureService.GridUIMinCellSize.Width;
        var cStart = columns.Cast<int>().Min();
        var cEnd = columns.Cast<int>().Max();
        if (cEnd >= _columnWidths.Count) return;
        // Example: with 5 columns, {3,4} and a negative delta takes the first branch, while {1,2}
        // takes the second whatever the sign.
        if (cEnd == _columnWidths.Count - 1 && cStart > 0 && delta.ToTwips() < 0)
          GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ResizeColumnsRowsSet(columns, delta, minTotalWidth, minColumnWidth, true,
              selectRow, getOriginalHeight, IncreaseColumnsWidthInternal);
        else if (cEnd < _columnWidths.Count - 1)
          GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ResizeColumnsRowsSet(columns, delta, minTotalWidth, minColumnWidth, false,
              selectRow, getOriginalHeight, IncreaseColumnsWidthInternal);
      }
      else
      {
        foreach (int columnNumber in columns)
        {
          if (!((this as GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner).GetComponentForColumn(columnNumber) is TableColumn column))
          {
            // The first index without a TableColumn ends the loop, and earlier columns keep their
            // new widths.
            return;
          }
          var columnMinWidth = column.GetMinWidth();
          IncreaseColumnsWidthInternal(columnNumber, delta, columnMinWidth > minTotalWidth ? columnMinWidth : minTotalWidth);
        }
      }
    }

		#endregion

		/// <summary>
		/// The column index is not used. Sizing is allowed only when the control glyph has a
		/// behavior that lets the glyph move.
		/// </summary>
		bool GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.CanSizeColumn(int columnNumber)
		{
			if (ControlGlyph != null)
			{
				if (ControlGlyph.Behavior != null)
				{
					return ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);
				}
			}
			return false;
		}

		/// <summary>
		/// Same rule as CanSizeColumn; the row index is not used either.
		/// </summary>
		bool GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.CanSizeRow(int rowNumber)
		{
			if (ControlGlyph != null)
			{
				if (ControlGlyph.Behavior != null)
				{
					return ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces the contents of the cell at the region's first row and column with value. An
		/// old item with the same name is destroyed first to free the name. The new item is sited,
		/// and its designer is added to Controls. If the cell is smaller than the new designer's
		/// MinimalSize, outside an undo, everything is rolled back and false is returned. Otherwise
		/// the designers are swapped and the row and column components are rebuilt.
		/// </summary>
		bool GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.AssignReportItemToCell(GrapeCity.ActiveReports.PageReportModel.ReportItem value,
			GrapeCity.ActiveReports.Design.Win.Internal.CellRegion cell)
		{
			if (value == null || cell == null || cell.Designer == null)
			{
				return false;
			}

			StartTransaction();
			try
			{
				bool assigned = false;
				// The matrix is built from the row models and the column count and indexed [row,
				// column]. The region's first cell gets the item.
				GrapeCity.ActiveReports.PageReportModel.TableCell tableCell = GetMatrix(tableRows.Select(p => p.Row).ToList(), tableColumns.Length)[cell.FirstRow, cell.FirstColumn];
				var designerFrom = cell.Designer;
				var itemsWas = tableCell.ReportItems.ToArray();
				if (tableCell != null)
				{
					foreach (var item in itemsWas)
						if (item.Name == value.Name)
						{
							// Names match inside this branch, so the flag is true only when the
							// two item types differ.
							var shouldUpdateDesigners = item.GetType() != value.GetType() || item.Name != value.Name;
							DesignerHelpers.DestroyRecursively(GetDesignerHost(), item, null, shouldUpdateDesigners);
							assigned = true;
						}

					tableCell.ReportItems.Clear();
					DesignerHelpers.SiteReportComponent(GetDesignerHost(), value);
					var designerTo = GetDesignerHost().GetDesigner(value) as ReportItemDesigner;
					tableCell.ReportItems.Add(value);
					Controls.Add(designerTo);
					var minSize = designerTo.MinimalSize;
					// During an undo the size check is skipped and the new item is kept whatever
					// its size.
					if (!UndoService.UndoInProgress)
					{
						if (designerFrom.ComponentWidth < minSize.Width ||
						    designerFrom.ComponentHeight < minSize.Height)
						{
							Controls.Remove(designerTo);
							tableCell.ReportItems.Clear();
							// Puts the captured items back in their first order before the new
							// item is destroyed.
							itemsWas.ForEach(tableCell.ReportItems.Add);
							DesignerHelpers.DestroyRecursively(GetDesignerHost(), value, null, true);
							// An old item of the new item's name was destroyed above to free the
							// name; with the new item gone it is sited again, and its new designer
							// takes the cell.
							if (assigned)
							{
								itemsWas.ForEach(item => DesignerHelpers.SiteReportComponent(GetDesignerHost(), item));
								cell.Designer = GetDesignerHost().GetDesigner(itemsWas.First(item => item.Name == value.Name)) as ReportItemDesigner;
								BehaviorService.AddToDefaultAdorner(cell.Designer);
								Controls.Add(cell.Designer);
							}
							var service = ((System.Windows.Forms.Design.IUIService)GetDesignerHost().GetService(typeof(System.Windows.Forms.Design.IUIService)));
							service.ShowMessage(GrapeCity.ActiveReports.Design.Resources.CommonResources.TableOperationRollbackMessage,
								GrapeCity.ActiveReports.Design.Resources.CommonResources.TableOperationCaption,
								System.Windows.Forms.MessageBoxButtons.OK);
							return false;
						}
					}

					// When no old item shared the new name and the cell held exactly one item,
					// that item is destroyed here. If the cell held several items, none are
					// destroyed here, although the cell's list was already cleared.
					if (!assigned && itemsWas.Length == 1)
					{
						var shouldUpdateDesigners = itemsWas[0].GetType() != value.GetType() || itemsWas[0].Name != value.Name;
						DesignerHelpers.DestroyRecursively(GetDesignerHost(), itemsWas[0], null, shouldUpdateDesigners);
					}

					Controls.Remove(designerFrom);
					if (designerTo is TextBoxDesigner)
					{
						// cell.Designer is still the old designer at this point. Its AutoMergeMode
						// shadow value is copied to a new TextBoxDesigner so the setting survives
						// the swap.
						var shadowProperty = cell.Designer.ShadowProperties["AutoMergeMode"];
						if (shadowProperty != null)
						{
							designerTo.ShadowProperties["AutoMergeMode"] = shadowProperty;
						}
					}
					cell.Designer = designerTo;
					TypeDescriptor.Refresh(value);
					// init TableRow.ReportItem if required
					ReinitializeRowAndColumn(cell);
				}
			}
			finally
			{
				EndTransaction();
			}

			return true;
		}

		/// <summary>
		/// Returns false unless the cell's designer is an IFieldSelectorDesigner and the data is
		/// report data. An embedded image dropped on an image cell sets the image properties inside
		/// a ComponentUpdate and returns true. Otherwise the field's value expression is written
		/// into the cell. The cell's header can also receive a label.
		/// </summary>
		bool GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner.AssignDataToCell(DataObjectNavigator data, GrapeCity.ActiveReports.Design.Win.Internal.CellRegion cell, GrapeCity.ActiveReports.Design.Win.Internal.CellRegion.DropInsertDirection insertDirection)
		{
			if (cell == null)
			{
				return false;
			}
			var tbd = cell.Designer as TextItemDesigner;
			var id = cell.Designer as ImageDesigner;
			if (!(cell.Designer is IFieldSelectorDesigner) || data == null || data.ObjectCategory != DataObjectNavigator.Category.ReportData)
			{
				return false;
			}

			// image item designer processing
			if (id != null && data.Nodes.Count > 0 && data.Nodes[0].ObjectType == typeof(EmbeddedImage))
			{
				using (new ComponentUpdate(Component))
				{
					var ei = (data.Nodes[0].GetObject() as EmbeddedImage);
					id.Source = ImageSource.Embedded;
					id.MIMEType = ei.MIMEType;
					id.Value = ei.Name;
					id.Sizing = ImageSizing.Fit;
				}
				return true;
			}
			var groupNumber = this.tableRows[cell.FirstRow].GroupNumber;
			// Group 0 detail rows start with validField false. Other rows start true and are
			// checked next against their group's expression.
			var validField = groupNumber != 0 || this.tableRows[cell.FirstRow].TableSection != TableSection.Details;
			if (validField)
			{
				// set DataSchemaField
				var dataField = data.Nodes[0].GetObject() as ISchemaField;
				if (dataField != null)
				{
					// prevent infinite recursion in the expression because data field is added to the table group
					var index = groupNumber - 1;
					if (index >= 0 && index < this.ReportItem.TableGroups.Count)
					{
						var groupExpr = DesignerHelpers.GenerateFieldValueExpression(dataField.Name);
						if (this.ReportItem.TableGroups[index].Grouping != null &&
							this.ReportItem.TableGroups[index].Grouping.GroupExpressions != null &&
							this.ReportItem.TableGroups[index].Grouping.GroupExpressions.Count == 1 &&
							string.Compare(this.ReportItem.TableGroups[index].Grouping.GroupExpressions[0].Expression, groupExpr, true) == 0)
						{
							validField = false;
						}
					}
				}
			}

			var targetDesigner = cell.Designer;
			// A label is written only when the row is not a group 0 header and the target's Value
			// is still empty.
			var setLabelValue = (groupNumber != 0 || this.tableRows[cell.FirstRow].TableSection != TableSection.Header) &&
								DesignerHelpers.IsEmptyExpression(targetDesigner.GetShadowProperty("Value") as ExpressionInfo);

			// Returns the value expression and also, through out parameters, the header label, the
			// data set name and the element name.
			var expressionInfo = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetFieldValue(ReportItem, data, validField, false, out var expressionInfoLabel, out var dataSetName, out var elementName);

			StartTransaction();
			try
			{
				// A data set name already set on the table is kept.
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					SetShadowProperty("DataSetName", dataSetName);
				}
				targetDesigner.SetShadowProperty("Value", expressionInfo);
				targetDesigner.SetShadowProperty("DataElementName", elementName);

				var node = data.Nodes[0].GetObject() as ISchemaField;
				var textAlignRightSet = false;
				// Numeric and date fields are right-aligned. The flag passes the same alignment on
				// to the header label below.
				if (node != null && tbd != null && GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsNumericOrDateField(node) && tbd.StyleDesigner.TextAlignProperty != null)
				{
					textAlignRightSet = true;
					tbd.StyleDesigner.TextAlignProperty.SetValue(tbd.StyleDesigner, ExpressionInfo.FromString("Right"));
				}
				if (targetDesigner is ImageDesigner)
				{
					// An unknown or array-typed field makes the image source Database, and any
					// other field makes it Embedded. The MIME type is always image/bmp.
					var source = (node == null || node.DataType.IsArray) ? ImageSource.Database : ImageSource.Embedded;
					targetDesigner.SetShadowProperty("Source", source);
					targetDesigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));

				}
				if (setLabelValue)
				{
					// get value for label
					int cellIndex = GetHeaderCellIndex(cell);
					// GetHeaderCellIndex picks the label cell. An index out of range, a null cell,
					// a non-text designer or a header that already has a value leaves the header
					// unchanged.
					if (cellIndex >= 0 && cellIndex < this.cells.Count && this.cells[cellIndex] != null)
					{
						var destDesigner = this.cells[cellIndex].Designer as TextItemDesigner;
						if (destDesigner != null && DesignerHelpers.IsEmptyExpression(destDesigner.ReportItem.Value))
						{
							destDesigner.SetShadowProperty("Value", expressionInfoLabel);
							if (textAlignRightSet && destDesigner.StyleDesigner.TextAlignProperty != null)
							{
								destDesigner.StyleDesigner.TextAlignProperty.SetValue(destDesigner.StyleDesigner,
									ExpressionInfo.FromString("Right"));
							}
						}
					}
				}
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		/// <summary>
		/// Always returns Default, whatever the cell or mouse position.
		/// </summary>
		CellRegion.DropInsertDirection IGridDesigner.GetDropInsertDirection(CellRegion cell, Point mouseLocation, Point dragClientPoint)
		{
			return CellRegion.DropInsertDirection.Default;
		}

		/// <summary>
		/// Null cells together with a null control glyph mark a reset item. In a parent grid, the
		/// table's Width and Height are first set from the parent cell size. The grid adapter is
		/// then rebuilt, with false passed while an undo is in progress. A reset item also resets
		/// gridUI.
		/// </summary>
		void IGridDesigner.Update()
		{
			// check if report item was Reset()'ed
			var resetted = this.cells == null && this.ControlGlyph == null;

			// at first, update grid parameters, set this.ReportItem.Width, this.ReportItem.Height
			if (IsParentGrid)
			{
				PageReportModel.Length width;
				PageReportModel.Length height;
				// sets or changes this.ReportItem.Width, this.ReportItem.Height
				GetParentCellSize(out width, out height);
				this.ReportItem.Width = width;
				this.ReportItem.Height = height;
			}

			// fix this.cells grid
			UpdateGridAdapter(!UndoService.UndoInProgress);

			// required in case of conflict of e.g. custom report item rendering with grid component relations
			if (resetted)
			{
				if (this.gridUI != null)
				{
					this.gridUI.Reset(false);
				}
			}
		}

		/// <summary>
		/// The index is checked against the model's column count. A missing TableColumn component
		/// is created on demand without a site name and bound to the model column at that index.
		/// </summary>
		object IGridDesigner.GetComponentForColumn(int columnNumber)
		{
			// required for base grid class support
			if (columnNumber < 0 || this.ReportItem == null || this.ReportItem.TableColumns.Count <= columnNumber)
			{
				return null;
			}

			if (this.tableColumns[columnNumber] == null)
			{
				this.tableColumns[columnNumber] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
				this.tableColumns[columnNumber].Initialize(this.ReportItem, this.ReportItem.TableColumns[columnNumber]);
			}

			return this.tableColumns[columnNumber];
		}

		/// <summary>
		/// Rows are not created on demand: whatever the array holds at the index is returned, which
		/// may be null.
		/// </summary>
		object IGridDesigner.GetComponentForRow(int rowNumber)
		{
			// required for base grid class support
			if (rowNumber < 0 || rowNumber >= this.tableRows.Length || this.ReportItem == null)
			{
				return null;
			}

			return this.tableRows[rowNumber];
		}

		/// <summary>
		/// Built on first read through InitializeGridAdapter; later reads return the same list,
		/// which the resize methods update in place.
		/// </summary>
		IList<GrapeCity.ActiveReports.PageReportModel.Length> IGridDesigner.RowHeights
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

		/// <summary>
		/// Same on-demand build as RowHeights. The resize paths also check _columnWidths for null
		/// before using the parent-grid branch.
		/// </summary>
		IList<GrapeCity.ActiveReports.PageReportModel.Length> IGridDesigner.ColumnWidths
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

		#endregion
	}
}
