/*
 * Implements the grid side of the table designer: it works out what is selected and which UI
 * context applies, resizes rows and columns, puts report items or dropped data into cells, and
 * hands out the row and column components. The tableRows and tableColumns component arrays, the
 * cells collection and the cached _rowHeights and _columnWidths lists are shared by these methods.
 * Resizing writes each new size back into the cached lists so RowHeights and ColumnWidths stay in
 * step. AssignReportItemToCell runs inside StartTransaction/EndTransaction and ends by rebuilding
 * the row and column components of the changed cell through ReinitializeRowAndColumn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DataSet = System.Data.DataSet;
using DialogResult = System.Windows.Forms.DialogResult;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Control = System.Windows.Forms.Control;
using TabControl = System.Windows.Forms.TabControl;
using TabPage = System.Windows.Forms.TabPage;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using DataColumn = System.Data.DataColumn;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, Services.UI.DesignerActionUI.IWizardProvider
	{
		/// <summary>
		/// Destroys and recreates the TableColumn at the range's first column and the TableRow at
		/// its first row, binding each new component to the same model objects; other rows and
		/// columns of the range are left alone, and nothing happens when the range or designer host
		/// is null.
		/// </summary>
		private void ReinitializeRowAndColumn(CellRange2 selection)
		{
			var host = GetDesignerHost();
			if (selection == null || host == null)
			{
				return;
			}

			if (selection.FirstColumn >= 0)
			{
				if (selection.FirstColumn < tableColumns.Length)
				{
					// The model column and site name are read first because the component is
					// destroyed on the next line.
					var oldTableColumn = tableColumns[selection.FirstColumn].Column;
					var designerName = tableColumns[selection.FirstColumn].Site.Name;
					host.DestroyComponent(tableColumns[selection.FirstColumn]);
					// The old site name is passed again so the recreated column component keeps
					// its name.
					tableColumns[selection.FirstColumn] = host.CreateComponent(typeof(TableColumn), designerName) as TableColumn;
					tableColumns[selection.FirstColumn].Initialize(ReportItem, oldTableColumn);
				}
			}
			if (selection.FirstRow >= 0 && selection.FirstRow < tableRows.Length)
			{
				// Row, group number, section and grouping are captured before destruction because
				// the new row's Initialize needs all of them.
				var oldRow = tableRows[selection.FirstRow].Row;
				var oldGroupNumber = tableRows[selection.FirstRow].GroupNumber;
				var oldTableSection = tableRows[selection.FirstRow].TableSection;
				var oldGrouping = tableRows[selection.FirstRow].Grouping;
				var designerName = tableRows[selection.FirstRow].Site.Name;
				host.DestroyComponent(tableRows[selection.FirstRow]);
				tableRows[selection.FirstRow] = host.CreateComponent(typeof(TableRow), designerName) as TableRow;
				tableRows[selection.FirstRow].Initialize(this, oldRow, oldTableSection, oldGrouping, oldGroupNumber, selection.FirstRow);
			}
		}

		/// <summary>
		/// Picks the context in order: table when nothing is selected, then row or column when one
		/// of those is the primary selection, otherwise one of four cell contexts chosen by merged
		/// and container.
		/// </summary>
		Guid IGridDesigner.GetUIContext()
		{
			GridSelection selection = ((IGridDesigner)this).GetSelection();
			if (selection.IsEmpty)
			{
				return UIContexts.TableUIContext;
			}
			if (SelectionService.PrimarySelection is TableRow)
			{
				return UIContexts.TableRowUIContext;
			}
			if (SelectionService.PrimarySelection is TableColumn)
			{
				return UIContexts.TableColumnUIContext;
			}

			bool bMergedCells = false;
			foreach (CellRange2 a in selection.Cells)
			{
				// A range spanning more than one row or column, e.g. FirstColumn 1 and LastColumn
				// 2, marks the selection as merged.
				if (a.FirstColumn != a.LastColumn || a.FirstRow != a.LastRow)
				{
					bMergedCells = true;
					break;
				}
			}

			// Any primary selection other than a text item or custom report item counts as a
			// container.
			bool bContainer = !(SelectionService.PrimarySelection is TextItem ||
					SelectionService.PrimarySelection is CustomReportItem);

			if (bMergedCells)
			{
				if (bContainer)
				{
					return UIContexts.MergedContainerTableCellUIContext;
				}
				return UIContexts.MergedTableCellUIContext;
			}

			if (bContainer)
			{
				return UIContexts.ContainerTableCellUIContext;
			}
			return UIContexts.TableCellUIContext;
		}

		/// <summary>
		///   Gets the current selection object.
		/// </summary>
		/// <returns> GridSelection object. </returns>
		GridSelection IGridDesigner.GetSelection()
		{
			// Selected cells are those whose designer's component is selected in the selection
			// service; null cells or designers are skipped.
			var selectedCells = new List<CellRange2>();
			foreach (CellRange2 cell in ((IGridDesigner)this).Cells)
			{
				if (cell != null && cell.Designer != null && cell.Designer.Component != null && SelectionService.GetComponentSelected(cell.Designer.Component))
				{
					selectedCells.Add(cell);
				}
			}

			var columns = new List<int>();
			for (int i = 0; i < ((IGridDesigner)this).ColumnWidths.Count; ++i)
			{
				if (SelectionService.GetComponentSelected(((IGridDesigner)this).GetComponentForColumn(i)))
				{
					columns.Add(i);
				}
			}

			var rows = new List<int>();
			for (int i = 0; i < ((IGridDesigner)this).RowHeights.Count; ++i)
			{
				if (SelectionService.GetComponentSelected(((IGridDesigner)this).GetComponentForRow(i)))
				{
					rows.Add(i);
				}
			}

			// Stays null unless the report is an FPL report.
			IList<CellRange2> detailDataRegions = null;
			if (ReportDesignHelpers.IsFplReport(Component))
			{
				// Expands each selected column into its cell in every row and each selected row
				// into its cell in every column, skipping empty positions.
				var detailCellsIncludingDataRegionsInsideSubreport = columns.SelectMany(column => tableRows.Select((tableRow, rowIndex) => cells.GetCell(rowIndex, column)).Where(cell => cell != null)).Concat(rows.SelectMany(row => tableColumns.Select((tableColumn, columnIndex) => cells.GetCell(row, columnIndex)).Where(cell => cell != null)));
				var allCells = new List<CellRange2>(selectedCells);
				allCells.AddRange(detailCellsIncludingDataRegionsInsideSubreport);
				// Distinct drops cells reached twice, for example a directly selected cell that
				// also lies in a selected row, before keeping only data regions.
				detailDataRegions = allCells.Distinct().Where(cell => ReportDesignHelpers.IsDataRegionEx(cell.Designer.ReportItem)).ToList();
			}

			return new GridSelection(selectedCells, rows, columns, detailDataRegions);
		}

		/// <summary>
		///   Increases the height of the row.
		/// </summary>
		/// <param name="row"> The row number. </param>
		/// <param name="value"> The value. </param>
		/// <param name="minValue"> The min value. </param>
		private void IncreaseRowHeightInternal(int row, Length value, Length minValue)
		{
			// Adds value, which may be negative, to the row height and clamps it to the larger of
			// minValue and the grid's minimum cell height; e.g. 0.5in plus -0.4in with a 0.25in
			// floor gives 0.25in.
			var tableRow = ((IGridDesigner)this).GetComponentForRow(row) as TableRow;
			if (tableRow == null)
				return;
			var heightCorrectorMin = minValue > DesignerCultureService.GridUIMinCellSize.Height ? minValue : DesignerCultureService.GridUIMinCellSize.Height;
			var rowHeight = tableRow.Height + value;
			tableRow.SetHeight(rowHeight < heightCorrectorMin ? heightCorrectorMin : rowHeight);
			// Mirrors the stored height into the cache, but only when the cache exists and the
			// index is in range.
			if (_rowHeights != null && row >= 0 && row < _rowHeights.Count)
				_rowHeights[row] = tableRow.Height;
		}

		/// <summary>
		///   Increases the height of the rows.
		/// </summary>
		/// <param name="rows"> The row collection. </param>
		/// <param name="value"> The value. </param>
		/// <param name="minValue"> The min value. </param>
		void IGridDesigner.IncreaseRowsHeight(ICollection rows, Length value, Length minValue)
		{
			if (rows == null || rows.Count == 0)
				return;

			// In a parent grid with built caches the helper resizes the row set as a whole and the
			// per-row loop below is skipped.
			if (IsParentGrid)
			{
				if (_columnWidths != null)
				{
					Func<int, GridRowColumn> geter = x =>
					{
						var tableRow = ((IGridDesigner)this).GetComponentForRow(x) as TableRow;
						return tableRow;
					};
					Func<GridRowColumn, Length> getterLen = x =>
					{
						var tableRow = x as TableRow;
						return tableRow != null ? tableRow.Height : Length.Empty;
					};

					var heightCorrectorMin = minValue > DesignerCultureService.GridUIMinCellSize.Height ? minValue : DesignerCultureService.GridUIMinCellSize.Height;
					// Rows are expected to be boxed ints; the smallest and largest indices decide
					// which branch runs.
					var rowMin = rows.Cast<int>().Min();
					var rowMax = rows.Cast<int>().Max();
					// An index past the cached rows aborts without resizing anything.
					if (rowMax >= _rowHeights.Count)
						return;

					// Shrinking a set that ends at the last row but does not start at row 0 calls
					// the helper with true; a set ending before the last row calls it with false;
					// any other set is left unchanged.
					if (rowMax == _rowHeights.Count - 1 && rowMin > 0 && value.ToTwips() < 0f)
						ReportDesignHelpers.ResizeColumnsRowsSet(rows, value, minValue, heightCorrectorMin, true, geter,
							getterLen, IncreaseRowHeightInternal);
					else if (rowMax < _rowHeights.Count - 1)
						ReportDesignHelpers.ResizeColumnsRowsSet(rows, value, minValue, heightCorrectorMin, false, geter,
							getterLen, IncreaseRowHeightInternal);
					return;
				}
			}

			// Each row is resized on its own, with a floor equal to the larger of its own minimum
			// height and minValue.
			foreach (int row in rows)
			{
				var tableRow = ((IGridDesigner)this).GetComponentForRow(row) as TableRow;
				// An index with no row component ends the loop, so rows after it are not resized.
				if (tableRow == null)
					return;
				var minH = tableRow.GetMinHeight();
				IncreaseRowHeightInternal(row, value, minH > minValue ? minH : minValue);
			}
		}

		/// <summary>
		///   Increases the width of the column.
		/// </summary>
		/// <param name="column"> The column number. </param>
		/// <param name="value"> The value. </param>
		/// <param name="minValue"> The minimum value. </param>
		private void IncreaseColumnsWidthInternal(int column, Length value, Length minValue)
		{
			// Column counterpart of IncreaseRowHeightInternal: adds value, clamps to the larger of
			// minValue and the minimum cell width, then updates the cached width when the index is
			// valid.
			var tableColumn = ((IGridDesigner)this).GetComponentForColumn(column) as TableColumn;
			if (tableColumn == null)
				return;
			var widthCorrectorMin = minValue > DesignerCultureService.GridUIMinCellSize.Width ? minValue : DesignerCultureService.GridUIMinCellSize.Width;
			var columnWidth = tableColumn.Width + value;
			tableColumn.SetWidth(columnWidth < widthCorrectorMin ? widthCorrectorMin : columnWidth);
			if (_columnWidths != null && column >= 0 && column < _columnWidths.Count)
				_columnWidths[column] = tableColumn.Width;
		}

		/// <summary>
		///   Increases the width of the columns.
		/// </summary>
		/// <param name="columns"> The columns. </param>
		/// <param name="value"> The value. </param>
		/// <param name="minValue"> The minimum value. </param>
		void IGridDesigner.IncreaseColumnsWidth(ICollection columns, Length value, Length minValue)
		{
			if (columns == null || columns.Count == 0)
				return;

			// Same branching as IncreaseRowsHeight, applied to column indices and the cached
			// widths.
			if (IsParentGrid)
			{
				if (_columnWidths != null)
				{
					Func<int, GridRowColumn> geter = x =>
					{
						var tableColumn = ((IGridDesigner)this).GetComponentForColumn(x) as TableColumn;
						return tableColumn;
					};
					Func<GridRowColumn, Length> getterLen = x =>
					{
						var tableColumn = x as TableColumn;
						return tableColumn != null ? tableColumn.Width : Length.Empty;
					};

					var widthCorrectorMin = minValue > DesignerCultureService.GridUIMinCellSize.Width ? minValue : DesignerCultureService.GridUIMinCellSize.Width;
					var columnMin = columns.Cast<int>().Min();
					var columnMax = columns.Cast<int>().Max();

					if (columnMax >= _columnWidths.Count)
						return;

					// Shrinking a set that reaches the last column but not column 0 uses true; a
					// set ending before the last column uses false; otherwise nothing changes.
					if (columnMax == _columnWidths.Count - 1 && columnMin > 0 && value.ToTwips() < 0f)
						ReportDesignHelpers.ResizeColumnsRowsSet(columns, value, minValue, widthCorrectorMin, true, geter,
							getterLen, IncreaseColumnsWidthInternal);
					else if (columnMax < _columnWidths.Count - 1)
						ReportDesignHelpers.ResizeColumnsRowsSet(columns, value, minValue, widthCorrectorMin, false, geter,
							getterLen, IncreaseColumnsWidthInternal);
					return;
				}
			}

			// Per-column fallback; the floor is the larger of the column's minimum width and
			// minValue, and an index with no column component ends the loop.
			foreach (int column in columns)
			{
				var tableColumn = ((IGridDesigner)this).GetComponentForColumn(column) as TableColumn;
				if (tableColumn == null)
					return;
				var minW = tableColumn.GetMinWidth();
				IncreaseColumnsWidthInternal(column, value, minW > minValue ? minW : minValue);
			}
		}

		/// <summary>
		///   The method is used to determinate if resize of the one column is possible.
		/// </summary>
		/// <param name="column"> Column number. </param>
		/// <returns> True if resize is possible, false otherwise. </returns>
		bool IGridDesigner.CanSizeColumn(int column)
		{
			// The column index is ignored; the answer depends only on whether the control glyph's
			// behavior lets the glyph move.
			return ControlGlyph?.Behavior != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);
		}

		/// <summary>
		///   The method is used to determinate if resize of the one row is possible.
		/// </summary>
		/// <param name="row"> Row number. </param>
		/// <returns> True if resize is possible, false otherwise. </returns>
		bool IGridDesigner.CanSizeRow(int row)
		{
			// The row index is ignored in the same way as in CanSizeColumn.
			return ControlGlyph?.Behavior != null && ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);
		}

		/// <summary>
		///   This method assigns the report item to a cell.
		/// </summary>
		/// <param name="reportItem"> Report item to assign. </param>
		/// <param name="cell"> Cell to assign the report item. </param>
		/// <returns> True if successful, false otherwise. </returns>
		bool IGridDesigner.AssignReportItemToCell(ReportItem reportItem, CellRange2 cell)
		{
			// Replaces the contents of the cell's model table cell with reportItem; returns false
			// when inputs are missing, when no table cell exists at the cell's first row and
			// column, or when the new item does not fit and the change is rolled back.
			if (reportItem == null || cell == null || cell.Designer == null)
				return false;

			// EndTransaction in the finally block also runs on each early return.
			StartTransaction();
			try
			{
				var hasSameReportItem = false;
				// Builds a row by column matrix from the model rows and the column count and takes
				// the table cell at the range's top-left corner.
				var cellTableCell =
						GetMatrix(tableRows.Select(dc => dc.Row).ToList(), tableColumns.Length)[cell.FirstRow, cell.FirstColumn];
				var cellDesigner = cell.Designer;
				// Snapshot of the old items, kept so they can be restored if the new item is
				// rejected.
				var itemsInCell = cellTableCell?.ReportItems.ToArray();
				if (cellTableCell == null)
				{
					return false;
				}

				// Delete old component
				foreach (var dedcriptor in itemsInCell)
				{
					// An old item sharing the new item's name is destroyed now, so the name is
					// free when the new item is sited.
					if (dedcriptor.Name == reportItem.Name)
					{
						// With equal names the flag is true only when the types differ.
						var destroyDescendants = dedcriptor.GetType() != reportItem.GetType() || dedcriptor.Name != reportItem.Name;
						ReportDesignHelpers.DestroyRecursively(GetDesignerHost(), dedcriptor, removeLocalizedResources: destroyDescendants);
						hasSameReportItem = true;
					}
				}

				cellTableCell.ReportItems.Clear();

				// Add new component
				ReportDesignHelpers.SiteReportComponent(GetDesignerHost(), reportItem);
				var newDesigner = GetDesignerHost().GetDesigner(reportItem) as ReportItemDesigner;

				cellTableCell.ReportItems.Add(reportItem);

				// The new designer joins Controls before its MinimalSize is read.
				this.Controls.Add(newDesigner);
				var newMinimalSize = newDesigner.MinimalSize;
				// During an undo the size check is skipped; otherwise a cell narrower or shorter
				// than the new item's minimal size triggers the rollback below.
				if (!UndoService.UndoInProgress && (cellDesigner.ComponentWidth < newMinimalSize.Width || cellDesigner.ComponentHeight < newMinimalSize.Height))
				{
					this.Controls.Remove(newDesigner);
					cellTableCell.ReportItems.Clear();
					// Puts the old items back into the table cell in their original order before
					// the new item is destroyed.
					EnumerableExtensions3.ForEach(itemsInCell, cellTableCell.ReportItems.Add);
					ReportDesignHelpers.DestroyRecursively(GetDesignerHost(), reportItem, removeLocalizedResources: true);
					// An old item of the new item's name was destroyed above to free the name; with
					// the new item gone it is sited again, and its new designer takes the cell.
					if (hasSameReportItem)
					{
						EnumerableExtensions3.ForEach(itemsInCell, item => ReportDesignHelpers.SiteReportComponent(GetDesignerHost(), item));
						cell.Designer = GetDesignerHost().GetDesigner(itemsInCell.First(item => item.Name == reportItem.Name)) as ReportItemDesigner;
						BehaviorService.AddToDefaultAdorner(cell.Designer);
						this.Controls.Add(cell.Designer);
					}
					// The rollback message is shown through the host's IUIService.
					var uiService = GetDesignerHost().GetService(typeof(IUIService)) as IUIService;
					uiService.ShowMessage(Resources.CommonResources.TableOperationRollbackMessage, Resources.CommonResources.TableOperationCaption, MessageBoxButtons.OK);
					return false;
				}

				// When no old item shared the name, a single old item is destroyed here, after the
				// size check passed; since the names differ, the flag is true.
				if (!hasSameReportItem && itemsInCell.Length == 1)
				{
					var destroyDescendants = itemsInCell[0].GetType() != reportItem.GetType() || itemsInCell[0].Name != reportItem.Name;
					ReportDesignHelpers.DestroyRecursively(GetDesignerHost(), itemsInCell[0], removeLocalizedResources: destroyDescendants);
				}

				// The old cell designer leaves Controls only once the new item has been accepted.
				this.Controls.Remove(cellDesigner);
				// A new text box designer takes over the cell's AutoMergeMode shadow property,
				// when one exists.
				if (newDesigner is TextBoxDesigner)
				{
					var pd = cell.Designer.ShadowProperties["AutoMergeMode"];
					if (pd != null)
					{
						newDesigner.ShadowProperties["AutoMergeMode"] = pd;
					}
				}

				cell.Designer = newDesigner;

				// Refreshes the cached type descriptor of the new item.
				TypeDescriptor.Refresh(reportItem);

				// Recreates the row and column components of the cell's first row and column
				// against the current model.
				ReinitializeRowAndColumn(cell);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		/// <summary>
		/// Works only for cells whose designer implements IFieldSelectorDesigner and for report
		/// data objects; the direction argument is not used.
		/// </summary>
		bool IGridDesigner.AssignDataToCell(DataObjectNavigator data, CellRange2 area, CellRange2.DropInsertDirection direction)
		{
			if (area == null)
				return false;

			var textDes = area.Designer as TextItemDesigner;
			var imgDes = area.Designer as ImageDesigner;

			if (!(area.Designer is IFieldSelectorDesigner) || data == null || data.ObjectCategory != DataObjectNavigator.Category.ReportData)
				return false;

			// An embedded image dropped on an image cell becomes an embedded, fit-sized image
			// named after it, inside a ComponentUpdate scope, without a transaction.
			if (imgDes != null && data.Nodes.Count > 0 && data.Nodes[0].ObjectType == typeof(EmbeddedImage))
			{
				using (new ComponentUpdate(Component))
				{
					var embeddedImage = data.Nodes[0].GetObject() as EmbeddedImage;
					imgDes.Source = ImageSource.Embedded;
					imgDes.MIMEType = embeddedImage.MIMEType;
					imgDes.Value = embeddedImage.Name;
					imgDes.Sizing = ImageSizing.Fit;
				}

				return true;
			}

			// An aggregate is used when the row belongs to a group (group number not 0) or lies
			// outside the details section.
			var groupNumber = tableRows[area.FirstRow].GroupNumber;
			var useAggregate = groupNumber != 0 || tableRows[area.FirstRow].TableSection != TableSection.Details;
			if (useAggregate)
			{
				if (data.Nodes[0].GetObject() is SchemaField groupField)
				{
					// Group numbers are 1-based, so group n reads TableGroups[n - 1].
					var groupIndex = groupNumber - 1;
					if (groupIndex >= 0 && groupIndex < ReportItem.TableGroups.Count)
					{
						var str = ReportDesignHelpers.GenerateFieldValueExpression(groupField.Name);
						// If the group has exactly one group expression equal, ignoring case, to
						// the value expression generated for the dropped field, the plain field
						// value is used instead of an aggregate.
						if (ReportItem.TableGroups[groupIndex].Grouping != null && ReportItem.TableGroups[groupIndex].Grouping.GroupExpressions != null && ReportItem.TableGroups[groupIndex].Grouping.GroupExpressions.Count == 1 && string.Compare(ReportItem.TableGroups[groupIndex].Grouping.GroupExpressions[0].Expression, str, true) == 0)
						{
							useAggregate = false;
						}
					}
				}
			}

			var cellDesigner = area.Designer;
			// A header is filled only when the cell's Value is empty and the row is not a
			// table-level header row (group 0 in the Header section).
			var fillHeader = (groupNumber != 0 || tableRows[area.FirstRow].TableSection != TableSection.Header) && ReportDesignHelpers.IsEmptyExpression(cellDesigner.GetShadowProperty("Value") as ExpressionInfo);
			// Returns the value expression and also yields the header text, dataset name and data
			// element name.
			var fieldValue = ReportDesignHelpers.GetFieldValue(ReportItem, data, useAggregate, false, out var headerValue, out var datasetName,
				out var dataElement);
			StartTransaction();
			try
			{
				// The table's dataset is set only when it has none yet.
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					SetShadowProperty("DataSetName", datasetName);
				}

				cellDesigner.SetShadowProperty("Value", fieldValue);
				cellDesigner.SetShadowProperty("DataElementName", dataElement);

				SchemaField field = data.Nodes[0].GetObject() as SchemaField;
				bool alignRight = false;
				// Numeric and date fields are right-aligned in a text cell, and the header cell
				// follows below.
				if (field != null && textDes != null && ReportDesignHelpers.IsNumericOrDateField(field) &&
				    textDes.StyleDesigner.TextAlignProperty != null)
				{
					alignRight = true;
					textDes.StyleDesigner.TextAlignProperty.SetValue(textDes.StyleDesigner, ExpressionInfo.FromString("Right"));
				}

				if (cellDesigner is ImageDesigner)
				{
					// Image cells read from the database when there is no schema field or its type
					// is an array, otherwise from the field; the MIME type is set to image/bmp.
					var imageSource = field == null || field.DataType.IsArray ? ImageSource.Database : ImageSource.Field;
					cellDesigner.SetShadowProperty("Source", imageSource);
					cellDesigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
				}

				// This return still passes through the finally block and ends the transaction.
				if (!fillHeader)
					return true;

				// The header cell is filled only when it is a text item whose Value is still
				// empty.
				var headerIndex = GetHeaderCellIndex(area);

				if (headerIndex >= 0 && headerIndex < cells.Count && cells[headerIndex] != null)
				{
					var headerDesigner = cells[headerIndex].Designer as TextItemDesigner;
					if (headerDesigner != null && ReportDesignHelpers.IsEmptyExpression(headerDesigner.ReportItem.Value))
					{
						headerDesigner.SetShadowProperty("Value", headerValue);
						if (alignRight && headerDesigner.StyleDesigner.TextAlignProperty != null)
						{
							headerDesigner.StyleDesigner.TextAlignProperty.SetValue(headerDesigner.StyleDesigner, ExpressionInfo.FromString("Right"));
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

		CellRange2.DropInsertDirection IGridDesigner.GetDropInsertDirection(CellRange2 a, Point pointInCell, Point point)
		{
			// Always returns Default, whatever the points are.
			return CellRange2.DropInsertDirection.Default;
		}

		void IGridDesigner.Update()
		{
			// The first update is the one made before either the cells or the control glyph exist.
			bool isFirstUpdate = cells == null && ControlGlyph == null;

			if (IsParentGrid)
			{
				// In a parent grid the table takes the width and height of its parent cell.
				GetParentCellSize(out Length width, out Length height);
				ReportItem.Width = width;
				ReportItem.Height = height;
			}

			// The flag passed is false while an undo is in progress.
			UpdateGridAdapter(!(UndoService.UndoInProgress));
			if (isFirstUpdate)
			{
				// The grid UI is reset only on the first update.
				gridUI?.Reset(false);
			}
		}

		/// <summary>
		///   Gets the component for column.
		/// </summary>
		/// <param name="column"> Column number. </param>
		/// <returns> Component. </returns>
		object IGridDesigner.GetComponentForColumn(int column)
		{
			// Bounds are checked against the model's column count; an empty slot gets a new
			// unnamed TableColumn created and bound to the model column on first access.
			if (column < 0 || ReportItem == null || ReportItem.TableColumns.Count <= column)
				return null;

			if (tableColumns[column] == null)
			{
				tableColumns[column] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
				tableColumns[column].Initialize(ReportItem, ReportItem.TableColumns[column]);
			}
			return tableColumns[column];
		}

		/// <summary>
		///   Gets the component for row.
		/// </summary>
		/// <param name="row"> Row number. </param>
		/// <returns> Component. </returns>
		object IGridDesigner.GetComponentForRow(int row)
		{
			// Unlike columns, rows are not created on demand; an empty slot is returned as null.
			if (row < 0 || row >= tableRows.Length || ReportItem == null)
				return null;
			return tableRows[row];
		}

		IList<Length> IGridDesigner.RowHeights
		{
			get
			{
				// The height cache is built on first read by InitializeGridAdapter.
				if (_rowHeights == null)
					InitializeGridAdapter();
				return _rowHeights;
			}
		}

		IList<Length> IGridDesigner.ColumnWidths
		{
			get
			{
				// The width cache is built on first read, the same way as the row heights.
				if (_columnWidths == null)
					InitializeGridAdapter();
				return _columnWidths;
			}
		}
	}
}
