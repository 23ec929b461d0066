/*
 * Serves as the grid adapter behind a table designer. The hosting grid UI asks it for per-row and
 * per-column components, the cached row heights and column widths, the cell list, the row header
 * images and the current selection. The grid also calls back into it to resize rows and columns,
 * to drop data fields onto cells and to move the selection with arrow keys. Resizes end in
 * IncreaseRowHeightInternal or IncreaseColumnsWidthInternal, which clamp the size and write it
 * back into _rowHeights or _columnWidths so the grid's lists match the components. Those caches
 * and the cell list are built lazily by InitializeGridAdapter on first read through RowHeights,
 * ColumnWidths or Cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Aggregates;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ContextMenu;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.ActionItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Skins;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using Image = System.Drawing.Image;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        #region Implementation of IGridAdapter

        /// <summary>
        /// Adds heightIncrease to one row and floors the result at the larger of minRowSize and the
        /// culture's minimum grid cell height. For example, a 1in row with an increase of -0.9in
        /// and a floor of 0.25in becomes 0.25in, not 0.1in. An index with no row component is a
        /// no-op.
        /// </summary>
        private void IncreaseRowHeightInternal(int rowIndex, Length heightIncrease, Length minRowSize)
		{
			TableRow designer = ((IGridAdapter)this).GetComponentForRow(rowIndex) as TableRow;

			if (designer == null)
				return;

			// The caller's minimum can only raise the floor, never lower it below the UI minimum
			// cell height.
			Length minSize = (minRowSize > DesignerCultureService.GridUIMinCellSize.Height)
				? minRowSize
				: DesignerCultureService.GridUIMinCellSize.Height;

			Length size = designer.Height + heightIncrease;
			designer.SetHeight((size < minSize) ? minSize : size);

			// The cache is refreshed from designer.Height after SetHeight, so it holds whatever
			// the row actually stored, and only for an index inside the cached list.
			if (_rowHeights != null && rowIndex >= 0 && rowIndex < _rowHeights.Count)
			{
				// update cached heights:

				_rowHeights[rowIndex] = designer.Height;
			}
		}

		/// <summary>
		/// Null or empty index sets do nothing. In a parent grid with cached heights, the whole set
		/// is resized together by DesignerUtilities.ResizeColumnsRowsSet. Otherwise each row is
		/// resized on its own against its own minimum height.
		/// </summary>
		void IGridAdapter.IncreaseRowsHeight(ICollection rowsIndex, Length heightIncrease, Length minRowSize)
		{
			if (rowsIndex == null || rowsIndex.Count == 0)
				return;

			if (IsParentGrid)
			{
				if (_rowHeights != null)
				{
					// Lets the shared resize helper look up a row component by index; yields null
					// where no TableRow exists.
					Func<int, GridRowColumn> getGridElement =
						(index) =>
						{
							TableRow row = ((IGridAdapter)this).GetComponentForRow(index) as TableRow;
							if (row == null)
								return null;

							return row;
						};

					// Reports a row's height to the helper; anything that is not a TableRow counts
					// as Length.Empty.
					Func<GridRowColumn, Length> getGridElementLength =
						(row) =>
						{
							TableRow row2 = row as TableRow;
							if (row2 == null)
								return Length.Empty;

							return row2.Height;
						};

					Length minSize = (minRowSize > DesignerCultureService.GridUIMinCellSize.Height)
						? minRowSize
						: DesignerCultureService.GridUIMinCellSize.Height;

					// Every element of rowsIndex must be an int, or Cast throws; Min and Max bound
					// the set for the branch choice below.
					int minRowSetIndex = rowsIndex.Cast<int>().Min();
					int maxRowSetIndex = rowsIndex.Cast<int>().Max();
					// A set reaching past the cached rows is dropped without resizing anything.
					if(maxRowSetIndex >= _rowHeights.Count) return;
					// With 4 rows, shrinking {2,3} takes this branch (flag true); {1,2} takes the
					// next one (flag false). {0..3} shrinking, or any set that includes the last
					// row while growing, matches neither branch and returns unchanged.
					if (maxRowSetIndex == _rowHeights.Count - 1 && minRowSetIndex > 0 && heightIncrease.ToTwips() < 0)
					{
						DesignerUtilities.ResizeColumnsRowsSet(
							rowsIndex, heightIncrease, minRowSize, minSize, true,
							getGridElement, getGridElementLength,
							(rowIndex, increase, min) => IncreaseRowHeightInternal(rowIndex, increase, min));
					}
					else if (maxRowSetIndex < _rowHeights.Count - 1)
					{
						DesignerUtilities.ResizeColumnsRowsSet(
							rowsIndex, heightIncrease, minRowSize, minSize, false,
							getGridElement, getGridElementLength,
							(rowIndex, increase, min) => IncreaseRowHeightInternal(rowIndex, increase, min));
					}

					// The cached parent-grid path always returns here, so the per-row loop below
					// never runs for it.
					return;
				}
			}

			// Fallback path: the loop stops at the first index with no row component, so the later
			// indexes in the collection keep their height.
			foreach (int rowIndex in rowsIndex)
			{
				TableRow designerElement = ((IGridAdapter)this).GetComponentForRow(rowIndex) as TableRow;
				if (designerElement == null)
					return;

				// The row's own minimum height wins over minRowSize when it is larger.
				Length minRowHeight = designerElement.GetMinHeight();

				IncreaseRowHeightInternal(
					rowIndex,
					heightIncrease,
					(minRowHeight > minRowSize) ? minRowHeight : minRowSize);
			}
		}

		/// <summary>
		/// Column counterpart of IncreaseRowHeightInternal. It adds widthIncrease, floors the
		/// result at the larger of minColumnSize and the UI minimum cell width, and mirrors the
		/// stored width into _columnWidths.
		/// </summary>
		private void IncreaseColumnsWidthInternal(int columnIndex, Length widthIncrease, Length minColumnSize)
		{
			TableColumn column = ((IGridAdapter)this).GetComponentForColumn(columnIndex) as TableColumn;

			if (column == null)
				return;

			Length minSize = (minColumnSize > DesignerCultureService.GridUIMinCellSize.Width)
				? minColumnSize
				: DesignerCultureService.GridUIMinCellSize.Width;

			Length size = column.Width + widthIncrease;
			column.SetWidth((size < minSize) ? minSize : size);

			// Reads the width back from the column so the cache matches what SetWidth kept.
			if (_columnWidths != null && columnIndex >= 0 && columnIndex < _columnWidths.Count)
			{
				// update cached widths:

				_columnWidths[columnIndex] = column.Width;
			}
		}

		/// <summary>
		/// Same two paths as IncreaseRowsHeight: a set resize through ResizeColumnsRowsSet in a
		/// parent grid with cached widths, otherwise column-by-column resizing.
		/// </summary>
		void IGridAdapter.IncreaseColumnsWidth(ICollection columnsIndex, Length widthIncrease, Length minColumnSize)
		{
			if (columnsIndex == null || columnsIndex.Count == 0)
				return;

            if (IsParentGrid)
			{
				if (_columnWidths != null)
				{
					// Index-to-component lookup for the shared helper; returns null where no
					// TableColumn exists.
					Func<int, GridRowColumn> getGridElement =
						(index) =>
						{
							TableColumn column = ((IGridAdapter)this).GetComponentForColumn(index) as TableColumn;
							if (column == null)
								return null;

							return column;
						};

					// Width lookup for the helper; anything that is not a TableColumn counts as
					// Length.Empty.
					Func<GridRowColumn, Length> getGridElementLength =
						(column) =>
						{
							TableColumn column2 = column as TableColumn;
							if (column2 == null)
								return Length.Empty;

							return column2.Width;
						};

					Length minSize = (minColumnSize > DesignerCultureService.GridUIMinCellSize.Width)
						? minColumnSize
						: DesignerCultureService.GridUIMinCellSize.Width;

					// Every element must be an int for Cast; the extremes pick the resize mode.
					int minColumnSetIndex = columnsIndex.Cast<int>().Min();
					int maxColumnSetIndex = columnsIndex.Cast<int>().Max();
					// Sets reaching past the cached widths are ignored.
					if(maxColumnSetIndex >= _columnWidths.Count) return;
					
					// A shrinking set ending at the last column and not starting at column 0 uses
					// the true flag. A set ending before the last column uses false. Anything
					// else, such as a growing set that includes the last column, changes nothing.
					if (maxColumnSetIndex == _columnWidths.Count - 1 && minColumnSetIndex > 0 && widthIncrease.ToTwips() < 0)
					{
						DesignerUtilities.ResizeColumnsRowsSet(
							columnsIndex, widthIncrease, minColumnSize, minSize, true,
							getGridElement, getGridElementLength,
							(columnIndex, increase, min) => IncreaseColumnsWidthInternal(columnIndex, increase, min));
					}
					else if (maxColumnSetIndex < _columnWidths.Count - 1)
					{
						DesignerUtilities.ResizeColumnsRowsSet(
							columnsIndex, widthIncrease, minColumnSize, minSize, false,
							getGridElement, getGridElementLength,
							(columnIndex, increase, min) => IncreaseColumnsWidthInternal(columnIndex, increase, min));
					}

					// The cached path never falls through to the per-column loop.
					return;
				}
			}

			// Fallback loop: a missing column component ends the loop, leaving the remaining
			// indexes untouched.
			foreach (int columnIndex in columnsIndex)
			{
				var designerElement = ((IGridAdapter)this).GetComponentForColumn(columnIndex) as TableColumn;
				if (designerElement == null)
					return;

				// A column's own minimum width overrides a smaller minColumnSize.
				Length minColumnWidth = designerElement.GetMinWidth();

				IncreaseColumnsWidthInternal(
					columnIndex,
					widthIncrease,
					(minColumnWidth > minColumnSize) ? minColumnWidth : minColumnSize);
			}
		}

		/// <summary>
		/// Returns a value indicating whether column width can be changed by user.
		/// </summary>
		/// <param name="columnIndex">Column index in horizontal header.</param>
		/// <returns>Returns true if column width can be changed by user, false otherwise.</returns>
		bool IGridAdapter.CanSizeColumn(int columnIndex)
		{
			// The column index is not consulted; sizing is allowed exactly when the glyph's
			// behavior allows the glyph to move. With no glyph or behavior it is false.
			if (ControlGlyph != null && ControlGlyph.Behavior != null)
				return ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);

			return false;
		}

		/// <summary>
		/// Returns a value indicating whether row height can be changed by user.
		/// </summary>
		/// <param name="rowIndex">Row index in vertical header.</param>
		/// <returns>Returns true if row height can be changed by user, false otherwise.</returns>
		bool IGridAdapter.CanSizeRow(int rowIndex)
		{
			// Mirrors CanSizeColumn: the row index is ignored and the glyph behavior decides.
			if (ControlGlyph != null && ControlGlyph.Behavior != null)
				return ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph);

			return false;
		}

		/// <summary>
		/// Binds a dropped report data node to a cell. The cell's value, data element name,
		/// alignment and image settings are set, and the matching empty header cell may receive a
		/// header expression. Returns false when the drop is refused.
		/// </summary>
		bool IGridAdapter.AssignDataToCell(DataObjectNavigator dataNavigator, ReportCellRange cell, ReportCellRange.DropInsertDirection direction)
        {
            if (cell == null)
                return false;
            var textDesigner= cell.Designer as TextItemDesigner;
            var imageDesigner = cell.Designer as ImageDesigner;
            // Only cells whose designer can select fields, and only navigators of the ReportData
            // category, are accepted.
            if (!(cell.Designer is IFieldSelectorDesigner) || dataNavigator == null || dataNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
                return false;

            // An embedded image dropped on an image cell sets the image's name and MIME type, with
            // Embedded source and Fit sizing. It returns before any dataset, value-expression or
            // header handling.
            if (imageDesigner is not null && dataNavigator.Nodes.Count > 0 && dataNavigator.Nodes[0].ObjectType == typeof(EmbeddedImage))
            {
                using (new ComponentUpdate(this.Component))
                {
                    EmbeddedImage embeddedImage = dataNavigator.Nodes[0].GetObject() as EmbeddedImage;
                    imageDesigner.Source = ImageSource.Embedded;
                    imageDesigner.MIMEType = embeddedImage.MIMEType;
                    imageDesigner.Value = embeddedImage.Name;
                    imageDesigner.Sizing = ImageSizing.Fit;
                }
                return true;
            }

            // The group number and section of the cell's first row decide the rest. Group 0 detail
            // rows get no group reference, while every header, footer or group row starts with one
            // allowed.
            int groupNumber = tableRows[cell.FirstRow].GroupNumber;
            bool allowGroupReference = groupNumber != 0 || tableRows[cell.FirstRow].TableSection != TableSection.Details;
            if (allowGroupReference)
            {
                ISchemaField schemaField = dataNavigator.Nodes[0].GetObject() as ISchemaField;
                if (schemaField != null)
                {
                    // Checks if data field corresponds to group expression of lower group or detail
                    int lowerGroupIndex = groupNumber - 1;
                    // For groupNumber 2 this checks TableGroups[1]; for group 0 headers and
                    // footers the index is -1 and the check is skipped.
                    if (lowerGroupIndex >= 0 && lowerGroupIndex < ReportItem.TableGroups.Count)
                    {
                        string groupExpressionForNewCell = DesignerUtilities.GenerateFieldValueExpression(schemaField.Name);
                        var tablixGroupingDesigned = ReportItem.TableGroups[lowerGroupIndex].Grouping;
                        // If that group groups on exactly one expression equal, ignoring case, to
                        // this field's value expression, the group reference is turned off.
                        if ((tablixGroupingDesigned != null)
                            && (tablixGroupingDesigned.GroupExpressions != null

                                && tablixGroupingDesigned.GroupExpressions.Count == 1
                            && string.Compare(tablixGroupingDesigned.GroupExpressions[0].Expression, groupExpressionForNewCell, true) == 0))
                        {
                            allowGroupReference = false; // New cell would be the same.
                        }
                    }
                }
            }

            ReportItemDesigner newCellDesigner = cell.Designer;
            // Headers are filled only when the cell is not in a group 0 header row and its
            // shadowed Value is still empty before the drop.
            bool allowHeaders = ((groupNumber != 0) || (tableRows[cell.FirstRow].TableSection != TableSection.Header))
                && DesignerUtilities.IsEmptyExpression(newCellDesigner.GetShadowProperty("Value") as ExpressionInfo);

            // One call yields the cell expression, the header expression, the dataset name and the
            // element name used below.
            ExpressionInfo expression = DesignerUtilities.GetFieldValue(ReportItem, dataNavigator, allowGroupReference, false, out ExpressionInfo headerExpression, out string dataSetName, out string elementName);

            // All property changes below happen between StartTransaction and EndTransaction; the
            // finally block ends the transaction even if a setter throws.
            StartTransaction();
            try
            {
                // An existing dataset name on the table is kept; only an empty one is filled from
                // the dropped field.
                if (string.IsNullOrEmpty(ReportItem.DataSetName))
                {
                    // Dataset should be synchronized with dataset name of item's control, so it should be in shadow properties to make vital operations available
                    this.SetShadowProperty("DataSetName", dataSetName);
                }

                newCellDesigner.SetShadowProperty("Value", expression);

                newCellDesigner.SetShadowProperty("DataElementName", elementName);

                var schemaFieldForCell = dataNavigator.Nodes[0].GetObject() as ISchemaField;

                // Set only when right alignment was actually applied, so the header is
                // right-aligned only together with its cell.
                bool shouldAlignToRight = false;
                if (schemaFieldForCell != null
                    && textDesigner != null
                    && DesignerUtilities.IsNumericOrDateField(schemaFieldForCell))
                {
                    if (textDesigner.StyleDesigner.TextAlignProperty != null)
                    {
                        shouldAlignToRight = true;
                        textDesigner.StyleDesigner.TextAlignProperty.SetValue(textDesigner.StyleDesigner,
                            ExpressionInfo.FromString("Right"));
                    }
                }

                if (newCellDesigner is ImageDesigner)
                {
                    // Without a schema field, or when the field's type is an array, the image is
                    // read from the database; otherwise Embedded is used. The MIME type is always
                    // set to bitmap here.
                    ImageSource currentFieldImageSource = schemaFieldForCell == null || schemaFieldForCell.DataType.IsArray ? ImageSource.Database : ImageSource.Embedded;
                    newCellDesigner.SetShadowProperty("Source", currentFieldImageSource);
                    newCellDesigner.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
                }

                if (allowHeaders)
                {
                    // The header cell must be in range, non-null, a text item and empty by its
                    // report item's Value before it receives the header expression.
                    int headerCellIndex = GetHeaderCellIndex(cell);
                    if (headerCellIndex >= 0 && headerCellIndex < cells.Count && cells[headerCellIndex] != null)
                    {
                        if (cells[headerCellIndex].Designer is TextItemDesigner headerDesigner && DesignerUtilities.IsEmptyExpression(headerDesigner.ReportItem.Value))
                        {
                            headerDesigner.SetShadowProperty("Value", headerExpression);

                            if (shouldAlignToRight && headerDesigner.StyleDesigner.TextAlignProperty != null)
                            {
                                headerDesigner.StyleDesigner.TextAlignProperty.SetValue(headerDesigner.StyleDesigner,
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

            // True is returned once the transaction ends, whether or not a header cell was
            // written.
            return true;
        }

        /// <summary>
        /// Always answers Default; the cell and both points do not influence the result.
        /// </summary>
        ReportCellRange.DropInsertDirection IGridAdapter.GetDropInsertDirection(ReportCellRange cell, Point point, Point prevPoint)
        {
            var insertDirection = ReportCellRange.DropInsertDirection.Default;

            return insertDirection;
        }

        void IGridAdapter.Update()
        {
            // Captured before UpdateGridAdapter runs, because that call may build cells and change
            // what this test sees.
            bool designTimeFieldBound = (cells == null) && (ControlGlyph == null);
            if (IsParentGrid)
            {
                // In a parent grid the table's size is taken from the parent cell.
                this.GetParentCellSize(out Length width, out Length height);
                ReportItem.Width = width;
                ReportItem.Height = height;
            }

            // Passes false while an undo is in progress, since the selection is refreshed
            // elsewhere then.
            UpdateGridAdapter(!UndoService.UndoInProgress); // Selection will be refreshed in designer

            if (designTimeFieldBound)
            {
                // Refresh UI to change field available indicator:
                if (gridUI != null)
                {
                    // Resets the grid UI only when the adapter had not been built before this
                    // update.
                    gridUI.Reset(false);
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="IComponent"/> for the specified <see cref="TableColumn"/>.
        /// </summary>
        /// <param name="columnIndex">The zero-based index of the <see cref="TableColumn"/>.</param>
        /// <returns>An <see cref="IComponent"/> object for the specified table column.</returns>
        /// <remarks>
        /// Returns null if the specifed columnIndex is invalid, or if there is no table on the
        /// form.
        /// </remarks>
        object IGridAdapter.GetComponentForColumn(int columnIndex)
        {
            // Check for valid indexes and make sure the form and table have been created:
            if (columnIndex < 0 || ReportItem == null || ReportItem.TableColumns.Count <= columnIndex)
            {
                // Indexes are checked against the model's column list, not against tableColumns.
                return null;
            }

            // If the table column doesn't exist, create it:
            if (tableColumns[columnIndex] == null)
            {
                // Column components are created on first request through the designer host and
                // bound to the model column. Later calls return the same instance.
                tableColumns[columnIndex] = GetDesignerHost().CreateComponent(typeof(DdrDesigner.Designers.Table.TableColumn)) as TableColumn;
                tableColumns[columnIndex].Initialize(ReportItem, ReportItem.TableColumns[columnIndex]);
            }

            return tableColumns[columnIndex];
        }

        /// <summary>
        /// Gets the <see cref="IComponent"/> for the specified <see cref="TableRow"/>.
        /// </summary>
        /// <param name="rowIndex">The zero-based index of the <see cref="TableRow"/>.</param>
        /// <returns>An <see cref="IComponent"/> object for the specified table row.</returns>
        /// <remarks>
        /// Returns null if the specifed rowIndex is invalid, or if there is no table on the form.
        /// </remarks>
        object IGridAdapter.GetComponentForRow(int rowIndex)
        {
            // Check for valid indexes and make sure the form and table have been created:
            if (rowIndex < 0 || rowIndex >= tableRows.Length || ReportItem == null)
            {
                // Unlike columns, rows are never created here, so an existing but unset slot
                // returns null.
                return null;
            }

            return tableRows[rowIndex];
        }

        IList<Length> IGridAdapter.RowHeights
        {
            get
            {
                // First read builds all grid caches through InitializeGridAdapter.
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
                // Lazy build shared with RowHeights and Cells.
                if (_columnWidths == null)
                {
                    InitializeGridAdapter();
                }

                return _columnWidths;
            }
        }

        /// <summary>
        /// Gets side notes associated with row at given index.
        /// </summary>
        /// <param name="row">Index of row.</param>
        /// <returns>Image note of hidden status for vertical headers.</returns>
        ImageWithText IGridAdapter.GetRowHeaderImage(int row)
        {
            // Indexes at or past the row count, and negative ones, give an empty image.
            if (tableRows == null || row >= tableRows.Length)
            {
                return ImageWithText.Empty;
            }

            if (row < 0)
            {
                return ImageWithText.Empty;
            }

            // Scale is the screen DPI over 96, so 144 DPI gives 1.5. Any failure reading the DPI
            // falls back to 1.
            float scale = 1f;
            try
            {
                using (var g = Graphics.FromHwnd(System.IntPtr.Zero))
                {
                    scale = g.DpiX / 96;
                }
            }
            catch
            {
                scale = 1f;
            }

            // ScaleImage disposes the image it scales, so rowImage must not be one that is used
            // anywhere else.
            Image rowImage;
            string rowNumber = Convert.ToString(tableRows[row].GroupNumber, CultureInfo.InvariantCulture);
            ImageWithText.CombineTextPosition position = ImageWithText.CombineTextPosition.NoText;

            // Group 0 rows pick the details, header or footer image by section. Group rows pick
            // the group header or footer image.
            if (tableRows[row].GroupNumber == 0)
            {
                if (tableRows[row].TableSection == TableSection.Details)
                {
                    rowImage = ImageExtensions.MakeTransparentCopy(CommonResources.tableDetails);
                }
                else if (tableRows[row].TableSection == TableSection.Header)
                {
                    rowImage = ImageExtensions.MakeTransparentCopy(CommonResources.tableHeader);
                }
                else
                {
                    rowImage = ImageExtensions.MakeTransparentCopy(CommonResources.tableFooter);
                }
            }
            else
            {
                if (tableRows[row].TableSection == TableSection.Header)
                {
                    rowImage = ImageExtensions.MakeTransparentCopy(CommonResources.groupHeader);
                    // The group number is drawn on the image only for groups below 9: centred on
                    // headers, right-aligned on footers. Groups 9 and up show no number.
                    position = (tableRows[row].GroupNumber < 9) ? ImageWithText.CombineTextPosition.Center : ImageWithText.CombineTextPosition.NoText;
                }
                else
                {
                    rowImage = ImageExtensions.MakeTransparentCopy(CommonResources.groupFooter);
                    position = (tableRows[row].GroupNumber < 9) ? ImageWithText.CombineTextPosition.Right : ImageWithText.CombineTextPosition.NoText;
                }
            }

            return new ImageWithText(ScaleImage(rowImage, scale), position, rowNumber);
        }

        /// <summary>
        /// Returns the input unchanged when the scale is at most 1, so images are never shrunk.
        /// Otherwise it draws a new bitmap with truncated dimensions, so 16x16 at 1.25 becomes
        /// 20x20. It then disposes the input, and the caller owns the returned bitmap.
        /// </summary>
        private Image ScaleImage(Image image, float dpiScale)
        {
            if (dpiScale <= 1)
            {
                return image;
            }

            // Calculate the new dimensions for the image
            int newWidth = (int)(image.Width * dpiScale);
            int newHeight = (int)(image.Height * dpiScale);

            // Create a new bitmap with the scaled dimensions
            Bitmap scaledImage = new Bitmap(newWidth, newHeight);

            using (Graphics graphics = Graphics.FromImage(scaledImage))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }
            //release resource of previous bitmap before scaling
            image.Dispose();

            return scaledImage;
        }

        CellRangeList IGridAdapter.Cells
        {
            get
            {
                // First read builds the cell list together with the size caches.
                if (cells == null)
                {
                    InitializeGridAdapter();
                }

                return cells;
            }
        }

        /// <summary>
        /// Gets the selection.
        /// </summary>
        GridSelection IGridAdapter.GetSelection()
		{
            // Get selected cells:
            List<ReportCellRange> selectedCells = new List<ReportCellRange>();
            // Collects cells whose component is selected, then selected rows and columns by index.
            // Reading RowHeights and ColumnWidths may build the grid caches.
            foreach (ReportCellRange cell in ((IGridAdapter)this).Cells)
            {
                if (cell != null && cell.Designer != null && cell.Designer.Component != null && SelectionService.GetComponentSelected(cell.Designer.Component))
                {
                    selectedCells.Add(cell);
                }
            }

            // Get selected rows:
            List<int> rows = new List<int>();
            for (int i = 0; i < ((IGridAdapter)this).RowHeights.Count; i++)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForRow(i)))
                    rows.Add(i);
            }

            // Get selected columns:
            List<int> columns = new List<int>();
            for (int i = 0; i < ((IGridAdapter)this).ColumnWidths.Count; i++)
            {
                if (SelectionService.GetComponentSelected(((IGridAdapter)this).GetComponentForColumn(i)))
                    columns.Add(i);
            }

            // Get selected tables:
            List<ReportCellRange> selectedTables = null;
            // Table selection is gathered only for FPL reports; elsewhere selectedTables stays
            // null.
            if (Component.IsFplReport())
            {
                // A selected column 1 in a 3-row table contributes cells (0,1), (1,1) and (2,1),
                // skipping empty slots. Selected rows are expanded across all columns the same
                // way.
                var cellsForColumnSelection = columns.SelectMany(column => tableRows.Select((_, row) => cells.GetCell(row, column)).Where(cell => cell != null));
                var cellsForRowSelection = rows.SelectMany(row => tableColumns.Select((_, column) => cells.GetCell(row, column)).Where(cell => cell != null));
                var allSelectedCells = new List<ReportCellRange>(selectedCells);
                allSelectedCells.AddRange(cellsForColumnSelection);
                allSelectedCells.AddRange(cellsForRowSelection);

                // Distinct stops a cell picked directly and again through its row or column from
                // being listed twice. Only cells holding data regions are kept.
                selectedTables =
                    allSelectedCells
                    .Distinct() // To prevent duplicate tables in selectedTables
                    .Where(c => c.Designer.ReportItem.IsDataRegionEx())
                    .ToList();
            }

            return new GridSelection(selectedCells, rows, columns, selectedTables);
        }

        /// <summary>
        /// Only the first selected element is used. Cells take priority over rows, and rows over
        /// columns. Returns false when there is no selection service or nothing is selected.
        /// </summary>
        bool IGridAdapter.MoveSelection(KeyEventArgs e)
        {
            if (SelectionService == null)
                return false;

            GridSelection selection = ((IGridAdapter)this).GetSelection();

            CellRangeHelper gridUI = this.gridUI;
            if (selection.Cells != null && selection.Cells.Length > 0)
            {
                // Cell navigation is delegated to the grid UI helper.
                return gridUI.MoveCellSelection(selection.Cells[0], e);
            }
            else if (selection.Rows != null && selection.Rows.Length > 0)
            {
                ReportCellRange cell = null;

                if (e.KeyCode == Keys.Up)
                {
                    // Up on the first row keeps it selected instead of leaving the table; Down on
                    // the last row does the same.
                    TableRow row = (selection.Rows[0] > 0) ? tableRows[selection.Rows[0] - 1] : tableRows[selection.Rows[0]];
                    this.SelectionService.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    TableRow row = (selection.Rows[0] < tableRows.Length - 1) ? tableRows[selection.Rows[0] + 1] : tableRows[selection.Rows[0]];
                    this.SelectionService.SetSelectedComponents(new IComponent[] { row }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Right)
                {
                    // Right moves from a selected row to its first cell.
                    cell = GetFirstRowCell(selection.Rows[0]);
                    if (cell != null && cell.Designer != null)
                        SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
                }

                // Any key counts as handled while a row is selected, even one that changed
                // nothing.
                return true;
            }
            else if (selection.Columns != null && selection.Columns.Length > 0)
            {
                ReportCellRange cell = null;
                if (e.KeyCode == Keys.Left)
                {
                    // Left on the first column and Right on the last column keep the same column
                    // selected.
                    TableColumn column = (selection.Columns[0] > 0) ? tableColumns[selection.Columns[0] - 1] : tableColumns[selection.Columns[0]];
                    this.SelectionService.SetSelectedComponents(new IComponent[] { column }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Right)
                {
                    TableColumn column = (selection.Columns[0] < tableColumns.Length - 1) ? tableColumns[selection.Columns[0] + 1] : tableColumns[selection.Columns[0]];
                    this.SelectionService.SetSelectedComponents(new IComponent[] { column }, SelectionTypes.Replace);
                }
                else if (e.KeyCode == Keys.Down)
                {
                    // Down moves from a selected column to its first cell.
                    cell = GetFirstColumnCell(selection.Columns[0]);
                    if (cell != null && cell.Designer != null)
                        SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component }, SelectionTypes.Replace);
                }

                return true;
            }

            return false;
        }

        #endregion
    }
}
