/*
 * Connects the table designer to the generic grid designer, mapping the table's model rows,
 * columns and cells onto grid positions. It covers resizing columns, dropping report data onto
 * cells, building row and column components, row header icons, arrow-key selection moves and child
 * offsets. The shared state is `_columnWidths`, `_rowHeights`, `cells`, `tableRows` and
 * `tableColumns`. The `RowHeights`, `ColumnWidths` and `Cells` getters call
 * `InitializeGridAdapter` when their backing field is null. `InitRowsAndCells` does nothing until
 * `_rowHeights` and `cells` exist. It uses `_rowHeights.Count` as the next grid row index, so row
 * groups must be added top to bottom.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	/// <summary>
	///     Designer for <see cref="GrapeCity.ActiveReports.PageReportModel.Table"/>.
	/// </summary>
	[ToolboxItem(false), EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridAdapter, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, IFixedSizeDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, ILocalizationResources
	{
		/// <summary>
		/// In a parent grid with known widths, the whole set goes through
		/// `DesignerHelper.ResizeColumnsRowsSet`, with the lower bound raised to at least the grid
		/// UI minimum cell width. Otherwise every listed column gets the full `totalChange`
		/// separately, each with its own minimum.
		/// </summary>
		void IGridAdapter.IncreaseColumnsWidth(System.Collections.ICollection columns, GrapeCity.ActiveReports.PageReportModel.Length totalChange, GrapeCity.ActiveReports.PageReportModel.Length minWidth)
		{
			// A null or empty collection leaves all widths unchanged.
			if (columns == null || columns.Count == 0) 
				return;
			
			int firstColumn, lastColumn;
			// These delegates let the helper look up columns by index and read their widths. A
			// component that is not a `TableColumn` reads as `Length.Empty`.
			Func<int, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn> getColumnByIndex = (index) => ((IGridAdapter)this).GetComponentForColumn(index) as GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn;
			Func<GrapeCity.ActiveReports.Design.DdrDesigner.Tools.GridRowColumn, GrapeCity.ActiveReports.PageReportModel.Length> getColumnWidth = (p) => (p as TableColumn)?.Width ?? GrapeCity.ActiveReports.PageReportModel.Length.Empty;
			
			if (IsParentGrid && _columnWidths != null)
			{
				GrapeCity.ActiveReports.PageReportModel.Length actualMinWidth = DesignerCultureService.GridUIMinCellSize.Width;
				GrapeCity.ActiveReports.PageReportModel.Length resizeMinWidth = minWidth > actualMinWidth ? minWidth : actualMinWidth;
				// The collection must hold boxed `int` column indices; `Cast<int>` throws on
				// anything else.
				firstColumn = System.Linq.Enumerable.Min(System.Linq.Enumerable.Cast<int>(columns));
				lastColumn = System.Linq.Enumerable.Max(System.Linq.Enumerable.Cast<int>(columns));
				// Resizing is skipped entirely if the highest index lies beyond the known widths.
				if (lastColumn >= _columnWidths.Count)
					return;

				// With 4 columns, shrinking {2,3} takes this branch (flag `true`), and {1,2} takes
				// the next one (flag `false`). Growing {2,3}, or any set that covers column 0
				// through the last column, matches neither branch and changes nothing.
				if (lastColumn == _columnWidths.Count - 1 && firstColumn > 0 && totalChange.ToTwips() < 0)
				{
					DesignerHelper.ResizeColumnsRowsSet(columns, totalChange, minWidth, resizeMinWidth, true, getColumnByIndex, getColumnWidth, IncreaseColumnsWidthInternal);
				}
				else if (lastColumn < _columnWidths.Count - 1)
				{
					DesignerHelper.ResizeColumnsRowsSet(columns, totalChange, minWidth, resizeMinWidth, false, getColumnByIndex, getColumnWidth, IncreaseColumnsWidthInternal);
				}
			}
			else
			{
				// If any index does not yield a `TableColumn`, the loop stops there, and columns
				// already handled keep their new widths.
				foreach (int index in columns)
				{
					TableColumn res = ((IGridAdapter)this).GetComponentForColumn(index) as TableColumn;
					if (res == null)
						return;

					GrapeCity.ActiveReports.PageReportModel.Length minColWidth = res.GetMinWidth();
					IncreaseColumnsWidthInternal(index, totalChange, minColWidth > minWidth ? minColWidth : minWidth);
				}
			}
		}
		
		/// <summary>
		/// The column index is ignored. Sizing is allowed only when the control glyph's behavior
		/// permits moving the glyph, and is false when there is no glyph or behavior.
		/// </summary>
		bool IGridAdapter.CanSizeColumn(int column)
		{
			if (ControlGlyph?.Behavior != null)
				return ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);

			return false;
		}
		
		/// <summary>
		/// Same rule as `CanSizeColumn`: the row index plays no part.
		/// </summary>
		bool IGridAdapter.CanSizeRow(int row)
		{
			if (ControlGlyph?.Behavior != null)
				return ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);

			return false;
		}
		
		/// <summary>
		/// Fills a cell from dropped report data and returns whether the drop was used. It refuses
		/// a null cell, a designer that is not `IFieldSelectorDesigner`, a null navigator or a
		/// category other than `ReportData`. Only the first navigator node is read.
		/// </summary>
		bool IGridAdapter.AssignDataToCell(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator navigator, GridCell cell, GridCell.DropInsertDirection insertDirection)
		{
			if (cell == null)
				return false;

			TextItemDesigner textDesigner = cell.Designer as TextItemDesigner;
			ImageDesigner imageDesigner = cell.Designer as ImageDesigner;

			if (!(cell.Designer is IFieldSelectorDesigner) || navigator == null ||
				navigator.ObjectCategory != GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportData)
				return false;

			// An embedded image dropped on an image cell is configured inside a `ComponentUpdate`
			// scope and handled on its own, without the transaction or caption logic below.
			if ((imageDesigner != null) && (navigator.Nodes.Count > 0) && (navigator.Nodes[0].ObjectType == typeof(GrapeCity.ActiveReports.PageReportModel.EmbeddedImage)))
			{
				using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Component))
				{
					var im = navigator.Nodes[0].GetObject() as GrapeCity.ActiveReports.PageReportModel.EmbeddedImage;
					imageDesigner.Source = GrapeCity.ActiveReports.PageReportModel.ImageSource.Embedded;
					imageDesigner.MIMEType = im.MIMEType;
					imageDesigner.Value = im.Name;
					imageDesigner.Sizing = GrapeCity.ActiveReports.PageReportModel.ImageSizing.Fit;
				}
				return true;
			}

			// Group rows and non-detail rows start with `populateGroupData` set. Group number 1
			// maps to `TableGroups[0]`.
			var groupNumber = tableRows[cell.FirstRow].GroupNumber;
			bool populateGroupData = (groupNumber != 0) || (tableRows[cell.FirstRow].TableSection != GrapeCity.ActiveReports.Design.TableSection.Details);
			
			if (populateGroupData)
			{
				var schemaField = navigator.Nodes[0].GetObject() as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField;
				if (schemaField != null)
				{
					int idxGroup = groupNumber - 1;
					if ((idxGroup >= 0) && (idxGroup < ReportItem.TableGroups.Count))
					{
						string expr = DesignerHelper.GenerateFieldValueExpression(schemaField.Name);
						if ((ReportItem.TableGroups[idxGroup].Grouping != null) && (ReportItem.TableGroups[idxGroup].Grouping.GroupExpressions != null) &&
							(ReportItem.TableGroups[idxGroup].Grouping.GroupExpressions.Count == 1) && String.Compare(ReportItem.TableGroups[idxGroup].Grouping.GroupExpressions[0].Expression, expr, true) == 0)
						{
							// The flag is cleared when the dropped field is the group's only group
							// expression (case-insensitive match), so `GetFieldValue` is called as
							// for a detail row.
							populateGroupData = false;
						}
					}						
				}
			}				
			
			ReportItemDesigner itemDesigner = cell.Designer;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo oldValue = itemDesigner.GetShadowProperty("Value")
				as GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
			// A caption is wanted for every row except a top-level header row, and only while the
			// target cell's current `Value` is empty.
			bool populateCaption = ((groupNumber != 0) || (tableRows[cell.FirstRow].TableSection != GrapeCity.ActiveReports.Design.TableSection.Header)) && DesignerHelper.IsEmptyExpression(oldValue);
			string dataName;
			string dataElementName;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo dataElementOutput;
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value = DesignerHelper.GetFieldValue(ReportItem, navigator, populateGroupData, false, out dataElementOutput, out dataName, out dataElementName);

			// All property changes share one transaction; `finally` closes it even if a setter
			// throws.
			StartTransaction();
            try
            {
				// The table's data set is taken from the drop only when none is set yet, so an
				// existing `DataSetName` is kept.
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
				    SetShadowProperty("DataSetName", dataName);
				}

				itemDesigner.SetShadowProperty("Value", value);
				itemDesigner.SetShadowProperty("DataElementName", dataElementName);

				GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField	columnField = navigator.Nodes[0].GetObject() as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField;
				// Records whether the data cell was right-aligned, so the matching header caption
				// can be aligned the same way.
				bool tryAlignRight = false;
				if (columnField != null && textDesigner != null && DesignerHelper.IsNumericOrDateField(columnField) && textDesigner.StyleDesigner.TextAlignProperty != null)
				{
					// Right-align numeric and date columns
					tryAlignRight = true;
					textDesigner.StyleDesigner.TextAlignProperty.SetValue(textDesigner.StyleDesigner, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Right"));
				}

				if (itemDesigner is ImageDesigner)
				{
					// A field that is unknown or has an array data type makes the image come from
					// the database; otherwise it is embedded. The MIME type is set to a fixed
					// value either way.
					GrapeCity.ActiveReports.PageReportModel.ImageSource imageSource = (columnField == null || columnField.DataType.IsArray) ? GrapeCity.ActiveReports.PageReportModel.ImageSource.Database : GrapeCity.ActiveReports.PageReportModel.ImageSource.Embedded;
					itemDesigner.SetShadowProperty("Source", imageSource);
					itemDesigner.SetShadowProperty("MIMEType", GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("image/bmp"));
				}

				if (populateCaption)
				{
					// The header cell index is bounds- and null-checked. Only a text header with
					// an empty value is filled, so existing captions are never overwritten.
					int cellIdx = GetHeaderCellIndex(cell);
					if ((cellIdx >= 0) && (cellIdx < cells.Count) && (cells[cellIdx] != null))
					{
						TextItemDesigner headerDesigner = cells[cellIdx].Designer as TextItemDesigner;
						if ((headerDesigner != null) && DesignerHelper.IsEmptyExpression(headerDesigner.ReportItem.Value))
						{
							headerDesigner.SetShadowProperty("Value", dataElementOutput);
							if (tryAlignRight && headerDesigner.StyleDesigner.TextAlignProperty != null)
							{
								headerDesigner.StyleDesigner.TextAlignProperty.SetValue(headerDesigner.StyleDesigner, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Right"));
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
		
		GridCell.DropInsertDirection IGridAdapter.GetDropInsertDirection(GridCell cell, Point newLocation, Point mousePosition)
		{
			// Drops never choose an insert direction; the cell and positions are ignored.
			return GridCell.DropInsertDirection.Default;
		}
		
		void IGridAdapter.Update()
		{
			// Captured before `UpdateGridAdapter` runs, so the check reflects whether cells and
			// glyph were both missing before this update.
			bool updateGridUI = ((cells == null) && (ControlGlyph == null));
			if (IsParentGrid)
			{
				GrapeCity.ActiveReports.PageReportModel.Length width, height;
				// Inside a parent grid, the table's size is copied from the parent cell instead of
				// being set by the user.
				GetParentCellSize(out width, out height);
				ReportItem.Width = width;
				ReportItem.Height = height;
			}

			// While an undo is in progress, `UpdateGridAdapter` is called with `false`.
			UpdateGridAdapter(!UndoService.UndoInProgress);

			if (updateGridUI)
			{
				gridUI?.Reset(false);
			}
		}		
		
		/// <summary>
		/// Range is checked against the model's `TableColumns`. A missing `TableColumn` component
		/// is created through the designer host on first request and cached in `tableColumns`. A
		/// negative or too-large index, or no `ReportItem`, returns null.
		/// </summary>
		object IGridAdapter.GetComponentForColumn(int column)
		{
			if ((column < 0) || (this.ReportItem == null) || (ReportItem.TableColumns.Count <= column))
				return null;

			if (tableColumns[column] == null)
			{
				tableColumns[column] = GetDesignerHost().CreateComponent(typeof(TableColumn)) as TableColumn;
				tableColumns[column].Initialize(ReportItem, ReportItem.TableColumns[column]);
			}

			return tableColumns[column];
		}
		
		/// <summary>
		/// Rows are not created lazily here; `tableRows` entries come from `InitRowsAndCells`.
		/// </summary>
		object IGridAdapter.GetComponentForRow(int row)
		{
			if (row < 0 || row >= tableRows.Length || this.ReportItem == null)
				return null;

			return tableRows[row];
		}
		
		System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.Length> IGridAdapter.RowHeights
		{ 
			get 
			{
				if (_rowHeights == null) 
					InitializeGridAdapter();

				return _rowHeights;
			} 
		}
		
		System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.Length> IGridAdapter.ColumnWidths
		{ 
			get 
			{
				if (_columnWidths == null)
					InitializeGridAdapter();

				return _columnWidths;
			}
		}
		
		ImageTextValue IGridAdapter.GetRowHeaderImage(int rowIndex)
		{
			// An index that is negative or past the end, or a null `tableRows`, yields
			// `ImageTextValue.Empty`.
			if (tableRows == null || (rowIndex >= tableRows.Length))
				return ImageTextValue.Empty;
			
			if (rowIndex < 0)
				return ImageTextValue.Empty;

			// Top-level rows (group 0) get the table details, header or footer icon. A group-0 row
			// with any other section falls through to the group icons.
			if (tableRows[rowIndex].GroupNumber == 0)
			{
				if (tableRows[rowIndex].TableSection == GrapeCity.ActiveReports.Design.TableSection.Details)
				{
					return new ImageTextValue(ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.tableDetails));
				}
				if (tableRows[rowIndex].TableSection == GrapeCity.ActiveReports.Design.TableSection.Header)
				{
					return new ImageTextValue(ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.tableHeader));
				}
				if (tableRows[rowIndex].TableSection == GrapeCity.ActiveReports.Design.TableSection.Footer)
				{
					return new ImageTextValue(ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.tableFooter));
				}
			}

			// Group header rows show the group header icon with the group number drawn on it.
			// Numbers from 9 up are placed top-left instead of bottom-right.
			if (tableRows[rowIndex].TableSection == GrapeCity.ActiveReports.Design.TableSection.Header)
			{
				return new ImageTextValue(ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.groupHeader),
					tableRows[rowIndex].GroupNumber < 9 ? ImageTextValue.CombineTextPosition.BottomRight : ImageTextValue.CombineTextPosition.TopLeft,
					Convert.ToString(tableRows[rowIndex].GroupNumber, System.Globalization.CultureInfo.InvariantCulture));
			}				

			// Any remaining row gets the group footer icon with its number, placed top-right below
			// 9 and top-left otherwise.
			return new ImageTextValue(ImageTools.MakeTransparentCopy(GrapeCity.ActiveReports.Design.Resources.CommonResources.groupFooter), 
				tableRows[rowIndex].GroupNumber < 9 ? ImageTextValue.CombineTextPosition.TopRight : ImageTextValue.CombineTextPosition.TopLeft, 
				Convert.ToString(tableRows[rowIndex].GroupNumber, System.Globalization.CultureInfo.InvariantCulture));
		}		
		
		ItemListBase IGridAdapter.Cells 
		{ 
			get
			{
				if (cells == null) 
					InitializeGridAdapter();

				return cells;
			}
		}
		
		/// <summary>
		/// With a cell selection, the move is handed to `gridUI` using the first selected cell. Row
		/// and column selections are handled here. When rows or columns are selected, the method
		/// returns true for any key, even one it does not act on.
		/// </summary>
		bool IGridAdapter.MoveSelection(System.Windows.Forms.KeyEventArgs e)
		{
			if (SelectionService == null)
				return false;
				
			GridSelection si = ((IGridAdapter)this).GetSelection();
			if ((si.Cells != null) && (si.Cells.Length != 0))
				return gridUI.MoveCellSelection(si.Cells[0], e);
				
			if ((si.Rows != null) && (si.Rows.Length != 0)) 
			{			
				if (e.KeyCode == System.Windows.Forms.Keys.Up) 
				{ 
					// Up from row 0, or Down from the last row, reselects the same row rather than
					// leaving the table.
					TableRow tr = si.Rows[0] > 0 ? tableRows[si.Rows[0]-1] : tableRows[si.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { tr }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Down) 
				{ 
					TableRow tr = si.Rows[0] < (tableRows.Length-1) ? tableRows[si.Rows[0] + 1] : tableRows[si.Rows[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { tr }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Right) 
				{
					// Right from a selected row moves into its first cell, when that cell has a
					// designer.
					GridCell cell = GetFirstRowCell(si.Rows[0]);
					if (cell != null && cell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}				
				return true;
			}
			
			if ((si.Columns != null) && (si.Columns.Length != 0)) 
			{			
				if (e.KeyCode == System.Windows.Forms.Keys.Left) 
				{ 
					// Left/Right step between columns and are clamped at both ends the same way.
					TableColumn col = si.Columns[0] > 0 ? tableColumns[si.Columns[0]-1] : tableColumns[si.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { col }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Right) 
				{ 
					TableColumn col = si.Columns[0] < (tableColumns.Length-1) ? tableColumns[si.Columns[0] + 1] : tableColumns[si.Columns[0]];
					SelectionService.SetSelectedComponents(new IComponent[] { col }, SelectionTypes.Replace);
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Down) 
				{
					// Down from a selected column moves into its first cell.
					GridCell cell = GetFirstColumnCell(si.Columns[0]);
					if (cell != null && cell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}				
				return true;
			}
			
			return false;
		}
		/// <summary>
		/// Appends one group of model rows to the grid: their cells go into `cells`, a `TableRow`
		/// component goes into `tableRows`, and the height goes into `_rowHeights`. `tableRows`
		/// must already be large enough for every row.
		/// </summary>
		private void InitRowsAndCells(System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.TableRow> rows, GrapeCity.ActiveReports.Design.TableSection tableSection, GrapeCity.ActiveReports.PageReportModel.Grouping grouping, int grouplevel)
		{
			if (rows == null)
				return;

			if ((_rowHeights == null) || (cells == null))
				return;

			// When no row in the group has cells, each row gets one default cell per column, added
			// to both the model and the grid. The matrix was built before these were added, so it
			// is all null and the next loop adds nothing twice.
			bool hasSparsedCells = rows.Any(n => n.TableCells.Any());
			GrapeCity.ActiveReports.PageReportModel.TableCell[,] tableMatrix = GetMatrix(rows, ReportItem.TableColumns.Count);

			foreach (var item in rows.AsIndexed())
			{
				if (!hasSparsedCells)
				{
                    for (int i = 0; i < ReportItem.TableColumns.Count; i++)
                    {
						var cell = CreateDefaultCell(null);
						item.Item.TableCells.Add(cell);
						cells.Add(cell, _rowHeights.Count, i);
					}
                }

				for (int j = 0; j < ReportItem.TableColumns.Count; j++)
				{
					// When cells exist, each one is placed at the column the span-aware matrix
					// assigned it.
					var cell = tableMatrix[item.Index, j];
					if (cell != null)
						cells.Add(cell, _rowHeights.Count, j);
				}

				// The grid row index is the count of heights added so far, so the height must be
				// added last.
				int rowIndex = _rowHeights.Count;
				tableRows[rowIndex] = GetDesignerHost().CreateComponent(typeof(TableRow)) as TableRow;
				tableRows[rowIndex].Initialize(this, item.Item, tableSection, grouping, grouplevel, rowIndex);

				_rowHeights.Add(item.Item.Height);
			}
		}
		
		/// <summary>
		/// Assigns each model cell its starting column, allowing for `ColSpan` and for cells from
		/// rows above that span down. `openArea[c]` counts the rows still covered by a spanning
		/// cell starting at column `c`, and `openAreaColSpans[c]` holds that cell's width. Cells
		/// beyond `columnCount` in a row are ignored.
		/// </summary>
		private static GrapeCity.ActiveReports.PageReportModel.TableCell[,] GetMatrix(System.Collections.Generic.IList<GrapeCity.ActiveReports.PageReportModel.TableRow> tableRows, int columnCount)
		{
			GrapeCity.ActiveReports.PageReportModel.TableCell[,] matrix = new GrapeCity.ActiveReports.PageReportModel.TableCell[tableRows.Count, columnCount];
            int[] openArea = new int[columnCount]; // stores count of rows between rowSpan row and ones below 
            int[] openAreaColSpans = new int[columnCount]; // stores colSpans for corresponding cells in the upper row

            for (int rowIndex = 0; rowIndex < tableRows.Count; rowIndex++)
            {
                var row = tableRows[rowIndex];
                int cellCount = row.TableCells.Count;
                int tableColumn = 0;
                if(cellCount> columnCount)
                {
                    cellCount = columnCount;
                }
                for (int cellIndex = 0; cellIndex < cellCount; cellIndex++)
                {
                    GrapeCity.ActiveReports.PageReportModel.TableCell cell = row.TableCells[cellIndex];
					
                    // shifting to opened area
                    while(openArea[tableColumn] > 1)
                    {
						openArea[tableColumn]--;
						tableColumn += openAreaColSpans[tableColumn];
                    }

                    if(cell.RowSpan > 1)
                    {
                        openAreaColSpans[tableColumn] = cell.ColSpan;
						openArea[tableColumn] = cell.RowSpan;                      
                    }

					matrix[rowIndex, tableColumn] = cell;
					tableColumn += cell.ColSpan;
                }

                // When a row ends short of the last column, the open counters of the columns it
                // did not reach are reduced by one.
                if (tableColumn != columnCount)
                {
                    for (int i = tableColumn; i < openArea.Length; i++)
                    {
						openArea[i] -= 1;
                    }
                }
            }

            return matrix;
		}

		/// <summary>
		/// Adds to the base offset the widths of all columns left of the child's cell and the
		/// heights of all rows above it, in twips. For example, a cell in column 2 with columns of
		/// 1000 and 1500 twips gets 2500 added to its width offset. A child not in the grid gets
		/// only the base offset.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(GrapeCity.ActiveReports.PageReportModel.ReportComponent child)
		{
			var res = base.GetReportOffsetForChild(child);

			var ri = child as GrapeCity.ActiveReports.PageReportModel.ReportItem;
			if (ri == null)
				return res;

			if ((cells == null) || (tableColumns == null) || (tableRows == null))
				return res;

			GridCell cell = cells.GetCell(ri);
			if (cell == null || tableColumns.Length <= cell.FirstColumn || tableRows.Length <= cell.FirstRow)
				return res;

			return
			  new SizeF(
				 res.Width + tableColumns.Take(cell.FirstColumn).Aggregate(0.0f, (f, b) => f + b.Width.ToTwips()),
				 res.Height + tableRows.Take(cell.FirstRow).Aggregate(0.0f, (h, b) => h + b.Height.ToTwips()));
		}
		
		/// <summary>
		/// Inside a parent grid, size, location and fixed size are not applicable, because `Update`
		/// takes the table's size from the parent cell.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			if (IsParentGrid)
				switch (propertyName)
				{
					case "ComponentSize":
					case "ComponentLocation":
					case "FixedSize":
						return false;
				}

			return base.IsApplicable(propertyName);
		}

	}
}
