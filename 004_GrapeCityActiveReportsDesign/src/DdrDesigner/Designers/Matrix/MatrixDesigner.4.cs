/*
 * Builds the model pieces of a matrix and inserts them into the report item: column and row
 * groupings with a header text box, static rows and columns, and matrix rows whose cells hold
 * default text boxes. Each insert method follows the same order: start a transaction, fill in the
 * data set name if it is empty, change the model, rebuild the grid data, reset gridUI, select the
 * new items, grow the grid, and end the transaction in a finally block. A nested cell list finds
 * grid cells by their top-left corner. Small helpers map grid positions to row and column objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Drawers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Reports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.SmartTags;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionDialog;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Data.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.Enterprise.Data.Expressions;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter,
		IComponentUpdateProvider, IFixedSizeDesigner, ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider
	{
		private sealed partial class MatrixCells : ItemListBase
		{
			/// <summary>
			/// The list keeps its owning designer so that Add can pass cell creation on to it.
			/// </summary>
			public MatrixCells(MatrixDesigner designer)
			{
				this.designer = designer;
			}

			/// <summary>
			/// Takes coordinates column first. The cell gets the default designation and is
			/// appended to this list.
			/// </summary>
			public void Add(IRdlContainer container, int firstColumn, int firstRow, int lastColumn, int lastRow)
			{
				Add(designer.CreateGridCell(container, firstColumn, firstRow, lastColumn, lastRow));
			}

			/// <summary>
			/// Scans every cell but matches only on the top-left corner. A merged cell spanning
			/// rows 1–2 is found for row 1 and not for row 2. Returns null when no cell starts at
			/// that position.
			/// </summary>
			public GridCell GetCell(int row, int column)
			{
				foreach (GridCell match in this)
				{
					if (match != null && match.FirstRow == row && match.FirstColumn == column)
					{
						return match;
					}
				}

				return null;
			}
		}

		private GridCell CreateGridCell(IRdlContainer container, int firstColumn, int firstRow, int lastColumn, int lastRow)
		{
			return CreateGridCell(container, firstColumn, firstRow, lastColumn, lastRow, GridCell.Designation.Default);
		}

		/// <summary>
		/// A cell's FirstColumn is used as the index into RowGroupings, so each row grouping owns
		/// one header column.
		/// </summary>
		private DynamicColumnsRows GetDynamicRowsForCell(GridCell cell)
		{
			return ReportItem.RowGroupings[cell.FirstColumn].DynamicRows;
		}

		/// <summary>
		/// Mirrors GetDynamicRowsForCell: a cell's FirstRow indexes ColumnGroupings.
		/// </summary>
		private DynamicColumnsRows GetDynamicColumnsForCell(GridCell cell)
		{
			return ReportItem.ColumnGroupings[cell.FirstRow].DynamicColumns;
		}

		/// <summary>
		/// Example: for a matrix named "Matrix1" with two column groupings, a null or empty name
		/// gives "Matrix1_ColumnGroup3", and "Order Date" gives "Matrix1_OrderDate". Only spaces
		/// are removed.
		/// </summary>
		private string GetDefaultColumnGroupName(string columnName)
		{
			if (string.IsNullOrEmpty(columnName))
			{
				columnName = string.Format("ColumnGroup{0}", ReportItem.ColumnGroupings.Count + 1);
			}

			return string.Concat(ReportItem.Name, "_", columnName.Replace(" ", string.Empty));
		}

		/// <summary>
		/// Same scheme as the column name. With one existing row grouping, an empty name gives
		/// "&lt;matrix name&gt;_RowGroup2".
		/// </summary>
		private string GetDefaultRowGroupName(string rowName)
		{
			if (string.IsNullOrEmpty(rowName))
			{
				rowName = string.Format("RowGroup{0}", ReportItem.RowGroupings.Count + 1);
			}

			return string.Concat(ReportItem.Name, "_", rowName.Replace(" ", string.Empty));
		}

		/// <summary>
		/// Gives expressionInfo both to the grouping's only group expression and to the header text
		/// box. The header row gets the default cell height.
		/// </summary>
		private ColumnGrouping CreateColumnGrouping(ExpressionInfo expressionInfo, string columnName)
		{
			ColumnGrouping columnGrouping = new ColumnGrouping
			{
				DynamicColumns = { Grouping = { Name = GetDefaultColumnGroupName(columnName), GroupExpressions = { expressionInfo } } }
			};

			TextBox textBox = CreateDefaultCellItem();
			textBox.Value = expressionInfo;
			columnGrouping.DynamicColumns.ReportItems.Add(textBox);
			columnGrouping.Height = DesignerCultureService.MatrixCellDefaultHeight;
			return columnGrouping;
		}

		/// <summary>
		/// Row counterpart of CreateColumnGrouping. The header column gets the default cell width.
		/// </summary>
		private RowGrouping CreateRowGrouping(ExpressionInfo expressionInfo, string rowName)
		{
			RowGrouping rowGrouping = new RowGrouping
			{
				DynamicRows = { Grouping = { GroupExpressions = { expressionInfo }, Name = GetDefaultRowGroupName(rowName) } }
			};

			TextBox textBox = CreateDefaultCellItem();
			textBox.Value = expressionInfo;
			rowGrouping.DynamicRows.ReportItems.Add(textBox);
			rowGrouping.Width = DesignerCultureService.MatrixCellDefaultWidth;

			return rowGrouping;
		}

		/// <summary>
		/// Creates one cell per current MatrixColumns entry, so the new row matches the present
		/// column count. The row is not added to the report item here.
		/// </summary>
		private PageReportModel.MatrixRow CreateMatrixRow()
		{
			PageReportModel.MatrixRow matrixRow = new PageReportModel.MatrixRow();
			matrixRow.Height = DesignerCultureService.MatrixCellDefaultHeight;

			for (var i = 0; i < ReportItem.MatrixColumns.Count; i++)
			{
				MatrixCell matrixCell = new MatrixCell();
				matrixCell.ReportItems.Add(CreateDefaultCellItem());
				matrixRow.MatrixCells.Add(matrixCell);
			}

			return matrixRow;
		}

		/// <summary>
		/// Creates a static header whose text box holds an empty expression.
		/// </summary>
		private StaticRowColumn CreateStaticRowColumn()
		{
			return CreateStaticRowColumn(ExpressionInfo.FromString(string.Empty));
		}

		private StaticRowColumn CreateStaticRowColumn(ExpressionInfo expressionInfo)
		{
			StaticRowColumn staticRowColumn = new StaticRowColumn();
			TextBox textBox = CreateDefaultCellItem();
			textBox.Value = expressionInfo;
			staticRowColumn.ReportItems.Add(textBox);
			return staticRowColumn;
		}

		/// <summary>
		/// Returns the first row grouping that has at least one static row, or null. The insert
		/// methods treat it as the one place to put static rows.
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

		/// <summary>
		/// A negative insertIndex appends the column. expressionRow goes only into the new cell of
		/// the matrix row at selectedRowIndex; any other index leaves every new cell as a default
		/// text box.
		/// </summary>
		private void InsertStaticColumn(int insertIndex, ExpressionInfo expression, int selectedRowIndex, ExpressionInfo expressionRow, string dataSetName)
		{
			StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
                    ReportItem.DataSetName = dataSetName;
                }

				ColumnGrouping columnGrouping = FindStaticColumnGroup();
				Length offset = DesignerCultureService.ZeroLength;

				// No grouping has static columns yet. The only column grouping is reused when it
				// has no subtotal and no group expressions or a single empty one; its header item
				// is then destroyed and cleared. Otherwise a new grouping is added, and offset
				// records its height so the grid can grow.
				if (columnGrouping == null)
				{
                    if (ReportItem.ColumnGroupings.Count == 1 && ReportItem.ColumnGroupings[0].DynamicColumns.Subtotal == null)
					{
                        if (ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions == null || ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions.Count == 1 && DesignerHelper.IsEmptyExpression(ReportItem.ColumnGroupings[0].DynamicColumns.Grouping.GroupExpressions[0]))
						{
                            columnGrouping = ReportItem.ColumnGroupings[0];
                            if (columnGrouping.DynamicColumns.ReportItems.Count > 0)
							{
								DesignerHelper.DestroyRecursively(GetDesignerHost(), columnGrouping.DynamicColumns.ReportItems[0], null, true);
							}
							columnGrouping.DynamicColumns.ReportItems.Clear();
						}
						else
						{
                            columnGrouping = new ColumnGrouping();
                            columnGrouping.Height = DesignerCultureService.MatrixCellDefaultHeight;
                            offset = columnGrouping.Height;
                            ReportItem.ColumnGroupings.Add(columnGrouping);
                        }
					}
					else
					{
						// try create a new column group
						columnGrouping = new ColumnGrouping();
						columnGrouping.Height = DesignerCultureService.MatrixCellDefaultHeight;
						offset = columnGrouping.Height;
                        ReportItem.ColumnGroupings.Add(columnGrouping);
					}
					// A placeholder static column with an empty expression goes in first. With
					// insertIndex -1 the requested column therefore lands at index 1 of a new
					// static group.
					columnGrouping.StaticColumns.Add(CreateStaticRowColumn());
				}

				StaticRowColumn sc = CreateStaticRowColumn(expression);
				// Add returns the new position, which then places the cells and the MatrixColumn.
				// Example: with three static columns, -1 becomes 3.
				if (insertIndex < 0)
				{
					insertIndex = columnGrouping.StaticColumns.Add(sc);
				}
				else
				{
					columnGrouping.StaticColumns.Insert(insertIndex, sc);
				}

				List<TextBox> newItems = new List<TextBox>();

				// Every existing matrix row gets a new cell at insertIndex, keeping each row's
				// cell indices aligned with the static columns.
				for (int i = 0; i < ReportItem.MatrixRows.Count; i++)
				{
					MatrixCell cell = new MatrixCell();
					TextBox textBox = CreateDefaultCellItem();
					if (selectedRowIndex == i)
						textBox.Value = expressionRow;
					cell.ReportItems.Add(textBox);
					ReportItem.MatrixRows[i].MatrixCells.Insert(insertIndex, cell);
					newItems.Add(textBox);
				}

				PageReportModel.MatrixColumn matrixColumn = new PageReportModel.MatrixColumn();
				matrixColumn.Width = DesignerCultureService.MatrixCellDefaultWidth;
				Length widthOffset = matrixColumn.Width;
                // The new MatrixColumn is inserted at insertIndex, keeping the column widths
                // aligned with the cells inserted above.
                ReportItem.MatrixColumns.Insert(insertIndex, matrixColumn);

				// When a subtotal column exists, the width offset is doubled to twice the default
				// column width.
				if (GetHasSubtotalColumn())
				{
					widthOffset += matrixColumn.Width;
				}

				// Grid data is rebuilt from the changed model before the UI reset, selection and
				// resize. offset stays zero when an existing grouping was reused.
				InitializeGridData();
				gridUI.Reset(true);

				SelectionService.SetSelectedComponents(newItems.ToArray(), SelectionTypes.Replace);

				gridUI.AdjustSize(widthOffset, offset);
			}
			finally
			{
				// Runs even if an insert step throws. The flag passed to EndTransaction is true
				// only when MaximalSize is at least the component's current width and height.
				var sizeMax = MaximalSize;
				EndTransaction(sizeMax.Width >= ComponentWidth && sizeMax.Height >= ComponentHeight);
			}
		}

		/// <summary>
		/// Row counterpart of InsertStaticColumn. The whole MatrixRow comes from CreateMatrixRow.
		/// expressionRow is applied only when selectedColumnIndex is in range and that cell holds
		/// exactly one item that is a TextBox.
		/// </summary>
		private void InsertStaticRow(int insertIndex, ExpressionInfo expression, int selectedColumnIndex, ExpressionInfo expressionRow, string dataSetName)
		{
			StartTransaction();
			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
                    ReportItem.DataSetName = dataSetName;
                }

				RowGrouping rg = FindStaticRowGroup();
				Length offset = DesignerCultureService.ZeroLength;

				if (rg == null)
				{
                    if (ReportItem.RowGroupings.Count == 1 && ReportItem.RowGroupings[0].DynamicRows.Subtotal == null)
					{
                        if (ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions == null || ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions.Count == 1 && DesignerHelper.IsEmptyExpression(ReportItem.RowGroupings[0].DynamicRows.Grouping.GroupExpressions[0]))
						{
                            rg = ReportItem.RowGroupings[0];
                            if (rg.DynamicRows.ReportItems.Count > 0)
							{
								DesignerHelper.DestroyRecursively(GetDesignerHost(), rg.DynamicRows.ReportItems[0], null, true);
							}
							rg.DynamicRows.ReportItems.Clear();
						}
						else
						{
                            rg = new RowGrouping();
                            rg.Width = DesignerCultureService.MatrixCellDefaultWidth;
                            offset = rg.Width;
                            ReportItem.RowGroupings.Add(rg);
                        }
					}
					else
					{
						rg = new RowGrouping();
						rg.Width = DesignerCultureService.MatrixCellDefaultWidth;
						offset = rg.Width;
                        ReportItem.RowGroupings.Add(rg);
					}
					// Same placeholder rule as for columns: a new static row group starts with an
					// empty static row ahead of the requested one.
					rg.StaticRows.Add(CreateStaticRowColumn());
				}


				StaticRowColumn sc = CreateStaticRowColumn(expression);
				if (insertIndex < 0)
				{
					insertIndex = rg.StaticRows.Add(sc);
				}
				else
				{
					rg.StaticRows.Insert(insertIndex, sc);
				}

				PageReportModel.MatrixRow mr = CreateMatrixRow();

				if (selectedColumnIndex >= 0 && selectedColumnIndex < mr.MatrixCells.Count &&
					 mr.MatrixCells[selectedColumnIndex].ReportItems.Count == 1)
				{
					var textBox = mr.MatrixCells[selectedColumnIndex].ReportItems[0] as TextBox;
					if (textBox != null)
						textBox.Value = expressionRow;
				}
				// Like the column case, the height offset is doubled when a subtotal row exists.
				Length heightOffset = mr.Height;
                ReportItem.MatrixRows.Insert(insertIndex, mr);

				if (GetHasSubtotalRow())
				{
					heightOffset += mr.Height;
				}

				InitializeGridData();
				gridUI.Reset(true);

				// Selects the first cell of the new row, so at least one matrix column must exist.
				SelectionService.SetSelectedComponents(new object[] { mr.MatrixCells[0].ReportItems[0] }, SelectionTypes.Replace);

				// Width grows by the new row grouping's width, or by zero when an existing
				// grouping was reused. Height grows by heightOffset.
				gridUI.AdjustSize(offset, heightOffset);
			}
			finally
			{
				var sizeMax = MaximalSize;
				EndTransaction(sizeMax.Width >= ComponentWidth && sizeMax.Height >= ComponentHeight);
			}
		}

		/// <summary>
		/// Inserts an empty, unnamed column group inside its own transaction.
		/// </summary>
		private void InsertColumnGroup(int insertIndex)
		{
			InsertColumnGroup(insertIndex, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, true);
		}

		/// <summary>
		/// Passing false lets a caller that already holds a transaction insert the group without
		/// opening another one.
		/// </summary>
		private void InsertColumnGroup(int insertIndex, bool startTransaction)
		{
			InsertColumnGroup(insertIndex, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, startTransaction);
		}

        /// <summary>
        /// Explicit interface property. It returns the object created by StartComponentUpdate, and
        /// null before that call or after EndComponentUpdate.
        /// </summary>
        ComponentUpdate global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider.ComponentUpdate => _componentUpdate;

        private void StartComponentUpdate()
        {
            // Wraps Component. EndComponentUpdate disposes this object and clears the field, so
            // every End must follow a Start.
            _componentUpdate = new ComponentUpdate(Component);
        }

        private void EndComponentUpdate()
        {
            _componentUpdate.Dispose();
            _componentUpdate = null;
        }

        /// <summary>
        /// The group name comes from expressionRow's expression text, or from the numbered default
        /// when that expression is empty. expression becomes both the group expression and the
        /// header value.
        /// </summary>
        private void InsertColumnGroup(int insertIndex, ExpressionInfo expression, ExpressionInfo expressionRow, string dataSetName, bool startTransaction)
		{
			// The transaction is opened, and in finally ended, only when startTransaction is true,
			// so the begin and end calls stay paired.
			if (startTransaction)
				StartTransaction();

			try
			{
				if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
                    ReportItem.DataSetName = dataSetName;
                }

                ColumnGrouping columnGrouping = CreateColumnGrouping(expression, DesignerHelper.IsEmptyExpression(expressionRow) ? string.Empty : expressionRow.Expression);
                ReportItem.ColumnGroupings.Insert(insertIndex, columnGrouping);
                InitializeGridData();
				gridUI.Reset(true);

                // Selects the new header text box. Grid height then grows by the grouping's
                // default height.
                SelectionService.SetSelectedComponents(new object[] { columnGrouping.DynamicColumns.ReportItems[0] }, SelectionTypes.Replace);

                gridUI.AdjustHeight(columnGrouping.Height);
			}
			finally
			{
				if (startTransaction)
				{
					var sizeMax = MaximalSize;
					EndTransaction(sizeMax.Width >= ComponentWidth && sizeMax.Height >= ComponentHeight);
				}
			}
		}

		private void InsertRowGroup(int insertIndex)
		{
			InsertRowGroup(insertIndex, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, true);
		}

		private void InsertRowGroup(int insertIndex, bool startTransaction)
		{
			InsertRowGroup(insertIndex, ExpressionInfo.FromString(string.Empty), ExpressionInfo.FromString(string.Empty), string.Empty, startTransaction);
		}

		/// <summary>
		/// Row counterpart of the full InsertColumnGroup. The new grouping's width is added to the
		/// grid width instead of its height.
		/// </summary>
		private void InsertRowGroup(int insertIndex, ExpressionInfo expression, ExpressionInfo expressionRow, string dataSetName, bool startTransaction)
		{
			if (startTransaction)
				StartTransaction();

			try
			{
                if (string.IsNullOrEmpty(ReportItem.DataSetName))
				{
					ReportItem.DataSetName = dataSetName;
				}

                RowGrouping rowGrouping = CreateRowGrouping(expression, DesignerHelper.IsEmptyExpression(expressionRow) ? string.Empty : expressionRow.Expression);
				ReportItem.RowGroupings.Insert(insertIndex, rowGrouping);
				InitializeGridData();
				gridUI.Reset(true);

				SelectionService.SetSelectedComponents(new object[] { rowGrouping.DynamicRows.ReportItems[0] }, SelectionTypes.Replace);

				gridUI.AdjustWidth(rowGrouping.Width);
			}
			finally
			{
				if (startTransaction)
				{
					var sizeMax = MaximalSize;
					EndTransaction(sizeMax.Width >= ComponentWidth && sizeMax.Height >= ComponentHeight);
				}
			}
		}

		/// <summary>
		/// Matches a layer by exact, case-sensitive name equality with LayerName.
		/// </summary>
		private bool MatchesLayerName(Layer layer) => layer.Name == LayerName;

		/// <summary>
		/// Yields null when the component at that row index is not a MatrixRow.
		/// </summary>
		private GridRowColumn GetMatrixRowAt(int index) => ((IGridAdapter)this).GetComponentForRow(index) as MatrixRow;

		private GridRowColumn GetMatrixColumnAt(int index) => ((IGridAdapter)this).GetComponentForColumn(index) as MatrixColumn;

		/// <summary>
		/// Yields one entry per element of _matrixRows, using the element's position as the row
		/// index. An entry is null where no cell starts at that row and column, for example inside
		/// a merged cell.
		/// </summary>
		private IEnumerable<GridCell> GetCellsInColumn(int column) => _matrixRows.Select<MatrixRow, GridCell>((_, row) => cells.GetCell(row, column));

		/// <summary>
		/// Row counterpart of GetCellsInColumn, with one entry per element of _matrixColumns.
		/// </summary>
		private IEnumerable<GridCell> GetCellsInRow(int row) => _matrixColumns.Select<MatrixColumn, GridCell>((_, column) => cells.GetCell(row, column));
	}
}
