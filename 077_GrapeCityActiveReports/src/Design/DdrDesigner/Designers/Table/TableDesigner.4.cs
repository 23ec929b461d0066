/*
 * Backs the table designer's grid surface and its action list. It supplies row header images,
 * builds the cell list on first use, and moves the selection between rows, columns and cells with
 * the arrow keys. When rows are loaded, each section's model rows are turned into row designers,
 * and their cells are placed into grid slots that take row and column spans into account. The
 * nested action list carries out the table commands: border styles, delete, cut, copy, paste,
 * inserting and deleting columns, and spreading columns or rows evenly. Most commands that change
 * the table run inside a designer transaction, then reset the grid UI and select a component
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, IFixedSizeDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, ILocalizationResources
	{
		/// <summary>
		/// Returns an empty caption when the rows are not built yet or the index is out of range.
		/// Rows with group number 0 get the plain header, details or footer image. Rows belonging
		/// to a group get the group header or footer image, with the group number drawn as text.
		/// </summary>
		Win.Internal.ImageTextCaption Win.Internal.IGridDesigner.GetRowHeaderImage(int rowIndex)
		{
			if (tableRows is null)
			{
				return Win.Internal.ImageTextCaption.Empty;
			}

			if (rowIndex >= tableRows.Length)
			{
				return Win.Internal.ImageTextCaption.Empty;
			}

			if (rowIndex < 0)
			{
				return Win.Internal.ImageTextCaption.Empty;
			}

			if (tableRows[rowIndex].GroupNumber == 0)
			{
				if (tableRows[rowIndex].TableSection == TableSection.Details)
				{
					return new Win.Internal.ImageTextCaption((Image)Win.Internal.ImageHelper2.MakeTransparentCopy((Image)Resources.CommonResources.tableDetails)!);
				}

				if (tableRows[rowIndex].TableSection == TableSection.Header)
				{
					return new Win.Internal.ImageTextCaption((Image)Win.Internal.ImageHelper2.MakeTransparentCopy((Image)Resources.CommonResources.tableHeader)!);
				}

				if (tableRows[rowIndex].TableSection == TableSection.Footer)
				{
					return new Win.Internal.ImageTextCaption((Image)Win.Internal.ImageHelper2.MakeTransparentCopy((Image)Resources.CommonResources.tableFooter)!);
				}
			}

			// For example, group 3's header gets its "3" placed Right and its footer gets it
			// NearLeft. Group 12 has its "12" centered, so the wider text has room.
			return tableRows[rowIndex].TableSection == TableSection.Header
				? new Win.Internal.ImageTextCaption((Image)Win.Internal.ImageHelper2.MakeTransparentCopy((Image)Resources.CommonResources.groupHeader)!, tableRows[rowIndex].GroupNumber < 9
					? Win.Internal.ImageTextCaption.CombineTextPosition.Right
					: Win.Internal.ImageTextCaption.CombineTextPosition.Center, Convert.ToString(tableRows[rowIndex].GroupNumber, CultureInfo.InvariantCulture))
				: new Win.Internal.ImageTextCaption((Image)Win.Internal.ImageHelper2.MakeTransparentCopy((Image)Resources.CommonResources.groupFooter)!, tableRows[rowIndex].GroupNumber < 9
					? Win.Internal.ImageTextCaption.CombineTextPosition.NearLeft
					: Win.Internal.ImageTextCaption.CombineTextPosition.Center, Convert.ToString(tableRows[rowIndex].GroupNumber, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The cell list is built on first access through InitializeGridAdapter, so callers never
		/// see it null once that call has filled it.
		/// </summary>
		Win.Internal.CellRegionList Win.Internal.IGridDesigner.Cells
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
		/// Cell selections are handed to gridUI. For a selected row, Up and Down step to the
		/// neighbouring row and stay put at either end, and Right moves into the row's first cell.
		/// Columns work the same way with Left and Right, and Down moves into the column's first
		/// cell. Whenever a row or column is selected the method returns true, even if the key
		/// matched no branch. It returns false only when nothing usable is selected or there is no
		/// selection service.
		/// </summary>
		bool Win.Internal.IGridDesigner.MoveSelection(KeyEventArgs keyEventArgs)
		{
			if (SelectionService is null)
			{
				return false;
			}

			var selection = ((Win.Internal.IGridDesigner)this).GetSelection();
			if (selection.Cells != null && selection.Cells.Length != 0)
			{
				return gridUI.MoveCellSelection(selection.Cells[0], keyEventArgs);
			}

			if (selection.Rows != null && selection.Rows.Length != 0)
			{
				if (keyEventArgs.KeyCode == Keys.Up)
				{
					// At row 0, Up selects row 0 again instead of going out of bounds. Down does
					// the same at the last row.
					var row = selection.Rows[0] > 0 ? tableRows[selection.Rows[0] - 1] : tableRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new[] { row }, SelectionTypes.Replace);
				}
				else if (keyEventArgs.KeyCode == Keys.Down)
				{
					var row = selection.Rows[0] < tableRows.Length - 1 ? tableRows[selection.Rows[0] + 1] : tableRows[selection.Rows[0]];
					SelectionService.SetSelectedComponents(new[] { row }, SelectionTypes.Replace);
				}
				else if (keyEventArgs.KeyCode == Keys.Right)
				{
					Win.Internal.CellRegion cell = GetFirstRowCell(selection.Rows[0]);
					if (cell != null && cell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}

				return true;
			}

			if (selection.Columns != null && selection.Columns.Length != 0)
			{
				if (keyEventArgs.KeyCode == Keys.Left)
				{
					var column = selection.Columns[0] > 0 ? tableColumns[selection.Columns[0] - 1] : tableColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new[] { column }, SelectionTypes.Replace);
				}
				else if (keyEventArgs.KeyCode == Keys.Right)
				{
					var column = selection.Columns[0] < tableColumns.Length - 1 ? tableColumns[selection.Columns[0] + 1] : tableColumns[selection.Columns[0]];
					SelectionService.SetSelectedComponents(new[] { column }, SelectionTypes.Replace);
				}
				else if (keyEventArgs.KeyCode == Keys.Down)
				{
					Win.Internal.CellRegion cell = GetFirstColumnCell(selection.Columns[0]);
					if (cell != null && cell.Designer != null)
					{
						SelectionService.SetSelectedComponents(new[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Each section must be passed in display order, because _rowHeights.Count serves as the
		/// running global row index for both the cell list and tableRows. tableRows must already be
		/// sized to hold every row. When no row in the section has any cell, one default cell per
		/// column is created and registered here. The matrix was computed before that step, so for
		/// such rows it holds only nulls.
		/// </summary>
		private void InitRowsAndCells(IList<PageReportModel.TableRow> rows, TableSection section, PageReportModel.Grouping grouping, int groupNumber)
		{
			if (rows is null || _rowHeights is null || cells is null)
			{
				return;
			}

			var isListOfNulls = !rows.Any(n => n.TableCells.Any());
			var matrix = GetMatrix(rows, ReportItem.TableColumns.Count);
			foreach (var item in rows.AsIndexed())
			{
				if (isListOfNulls)
				{
					for (var k = 0; k < ReportItem.TableColumns.Count; k++)
					{
						var defaultCell = CreateDefaultCell(null);
						item.Item.TableCells.Add(defaultCell);
						cells.Add(defaultCell, _rowHeights.Count, k);
					}
				}

				for (var j = 0; j < ReportItem.TableColumns.Count; j++)
				{
					var tableCell = matrix[item.Index, j];
					if (tableCell != null)
					{
						cells.Add(tableCell, _rowHeights.Count, j);
					}
				}

				// The index is read before the height is added, so the row designer gets the same
				// index its cells were registered under.
				var rowIndex = _rowHeights.Count;
				tableRows[rowIndex] = GetDesignerHost()!.CreateComponent(typeof(TableRow)) as TableRow;
				tableRows[rowIndex].Initialize(this, item.Item, section, grouping, groupNumber, rowIndex);
				_rowHeights.Add(item.Item.Height);
			}
		}

		/// <summary>
		/// Places each row's cells into column slots, skipping slots still covered by a row span
		/// that starts in an earlier row. rowSpans[c] holds how many rows the span starting at
		/// column c still covers. colSpans[c] holds that span's width, so a whole merged block is
		/// skipped at once. Cells beyond columnCount are ignored.
		/// </summary>
		private static PageReportModel.TableCell?[,] GetMatrix(IList<PageReportModel.TableRow> rows, int columnCount)
		{
			var result = new PageReportModel.TableCell[rows.Count, columnCount];
			var rowSpans = new int[columnCount];
			var colSpans = new int[columnCount];
			for (var j = 0; j < rows.Count; j++)
			{
				var row = rows[j];
				var cellCount = row.TableCells.Count;
				var column = 0;
				if (cellCount > columnCount)
				{
					cellCount = columnCount;
				}

				for (var l = 0; l < cellCount; l++)
				{
					var cell = row.TableCells[l];
					// Example with 3 columns: row 0 holds A (RowSpan 2), B and C, so rowSpans[0]
					// is 2. In row 1, the first cell D finds rowSpans[0] at 2, drops it to 1, and
					// moves on by colSpans[0], which is 1. D therefore lands at [1,1] and the next
					// cell at [1,2].
					while (rowSpans[column] > 1)
					{
						rowSpans[column]--;
						column += colSpans[column];
					}

					if (cell.RowSpan > 1)
					{
						colSpans[column] = cell.ColSpan;
						rowSpans[column] = cell.RowSpan;
					}

					result[j, column] = cell;
					column += cell.ColSpan;
				}

				// The while loop only counts down spans in columns it passes over. When a row
				// stops before the last column, the spans in the remaining columns are counted
				// down here so that they stay in step.
				if (column != columnCount)
				{
					for (var l = column; l < rowSpans.Length; l++)
					{
						--rowSpans[l];
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Adds to the base offset the twip widths of all columns left of the child's first column
		/// and the twip heights of all rows above its first row. For example, FirstColumn 2 with
		/// column widths of 1440 and 2160 twips adds 3600 to Width. Children that are not in the
		/// cell list, or whose indices fall outside the built rows or columns, keep the base
		/// offset.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(PageReportModel.ReportComponent child)
		{
			var offset = base.GetReportOffsetForChild(child);
			if (child is not PageReportModel.ReportItem reportItem)
			{
				return offset;
			}

			if (cells == null || tableColumns == null || tableRows == null)
			{
				return offset;
			}

			var cell = cells.GetCell(reportItem);
			if (cell == null ||
				tableColumns.Length <= cell.FirstColumn || tableRows.Length <= cell.FirstRow)
			{
				return offset;
			}

			return new SizeF(
				offset.Width + tableColumns.Take(cell.FirstColumn).Aggregate(0.0f, (width, column) => width + column.Width.ToTwips()),
				offset.Height + tableRows.Take(cell.FirstRow).Aggregate(0.0f, (height, row) => height + row.Height.ToTwips()));
		}

		[SuppressMessage("BadPractice", "SA1202:Elements should be ordered by access", Justification = "Compatibility requirements.")]
		protected override bool IsApplicable(string propertyName)
		{
			// When the table is placed inside a parent grid, that grid controls its size and
			// position, so these properties are hidden.
			if (IsParentGrid)
			{
				switch (propertyName)
				{
					case "ComponentSize":
					case "ComponentLocation":
					case nameof(FixedSize):
						return false;
				}
			}

			return base.IsApplicable(propertyName);
		}

		/// <summary>
		/// Checks the item against the header, the details, each group's header and footer, and
		/// then the footer, and returns true on the first overlap found. A null item never
		/// overlaps.
		/// </summary>
		protected internal override bool IsItemOverlapped(PageReportModel.ReportItem? item)
		{
			if (item is null)
			{
				return false;
			}

			if (AreComponentsOverlapped(ReportItem.Header, item))
			{
				return true;
			}

			if (AreComponentsOverlapped(ReportItem.Details, item))
			{
				return true;
			}

			if (ReportItem.TableGroups != null)
			{
				foreach (var tableGroup in ReportItem.TableGroups)
				{
					if (AreComponentsOverlapped(tableGroup.Header, item))
					{
						return true;
					}

					if (AreComponentsOverlapped(tableGroup.Footer, item))
					{
						return true;
					}
				}
			}

			return AreComponentsOverlapped(ReportItem.Footer, item);
		}

		/// <summary>
		/// This is null outside a StartComponentUpdate/EndComponentUpdate pair.
		/// </summary>
		Tools.ComponentUpdate.ComponentUpdate Tools.ComponentUpdate.IComponentUpdateProvider.ComponentUpdate => _componentUpdate;

		private void StartComponentUpdate() => _componentUpdate = new Tools.ComponentUpdate.ComponentUpdate(Component);

		/// <summary>
		/// Must follow StartComponentUpdate. It disposes the update and clears the field, so the
		/// provider reports null afterwards.
		/// </summary>
		private void EndComponentUpdate()
		{
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}

		public bool LockResources { get; set; }

		[SuppressMessage("FxCop.Security", "CA2119", Justification = "Type is sealed.")]
		internal sealed partial class TableActionList : Win.Internal.FontCommandDesigner
		{
			/// <summary>
			/// Taken from the designer at construction. The constructor throws if the designer has
			/// no report item.
			/// </summary>
			private readonly PageReportModel.Table table;
			private readonly TableDesigner designer;
			/// <summary>
			/// Filled on first use by the DataObjectService property.
			/// </summary>
			private Win.Internal.IDataObjectNavigatorFactory? dataObjectService;

			public TableActionList(TableDesigner tableDesigner)
				: base(tableDesigner.Component)
			{
				designer = tableDesigner;
				table = tableDesigner.ReportItem ?? throw new ArgumentException("designer");
			}

			/// <summary>
			/// Starts with the Appearance and Data categories, then adds an item for each property
			/// that passes IsDesignerProperty for Table. A property declared on TableDesigner, a
			/// shadow property, targets the designer; every other property targets the report item.
			/// The general actions are added next, and InferCommandItems runs last on the full
			/// collection.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection
				{
					new Win.Internal.ActionCategoryItem("Appearance"),
					new Win.Internal.ActionCategoryItem("Data")
				};

				foreach (PropertyDescriptor property in designer.ShadowProperties.PropertyDescriptors)
				{
					if (!IsDesignerProperty(property, typeof(PageReportModel.Table)))
					{
						continue;
					}

					items.Add(new Win.Internal.PropertyActionItem(property, property.ComponentType == typeof(TableDesigner) ? (IComponent)designer : designer.ReportItem));
				}

				foreach (var item in designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}

				InferCommandItems(this, items);

				return items;
			}

			/// <summary>
			/// The ??= keeps a found service. A null lookup is not cached, so the service is looked
			/// up again on the next access.
			/// </summary>
			private Win.Internal.IDataObjectNavigatorFactory? DataObjectService => dataObjectService ??=
				GetService(typeof(Win.Internal.IDataObjectNavigatorFactory)) as Win.Internal.IDataObjectNavigatorFactory;

			/// <summary>
			/// Expects exactly two arguments: an int and a BorderStyleElements value. Anything else
			/// returns an execution error before a transaction is opened. With no rows, columns or
			/// cells selected, the shape spans the whole grid.
			/// </summary>
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 271)]
			private CommandStatus OnOutsideBorderStyles(ICollection? args, out ICollection? result)
			{
				result = null;
				Win.Internal.CellSelection? selection;
				var values = new object?[2];
				if (args is null || args.Count != 2)
				{
					return CommandStatus.CreateExecutionError("Invalid parameters");
				}

				args.CopyTo(values, 0);
				if (values[0] is not int || values[1] is not Win.Internal.BorderDefaults.BorderStyleElements selectedStyle)
				{
					return CommandStatus.CreateExecutionError("Invalid parameters");
				}

				var designerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;
				DesignerTransaction? transaction = null;
				if (designerHost != null)
				{
					transaction = designerHost.CreateTransaction();
				}

				var validatedWidth = Win.Internal.BorderDefaults.ValidateWidth(selectedStyle.Width);
				Win.Internal.SelectionShape selectionShape;
				Win.Internal.IGridDesigner gridSelection = designer;
				if ((selection = gridSelection.GetSelection()).Columns.Length == 0 && selection.Rows.Length == 0 && selection.Cells.Length == 0)
				{
					selectionShape = Win.Internal.SelectionShape.CreateSelectionShape(gridSelection.RowHeights.Count, gridSelection.ColumnWidths.Count);
				}
				else
				{
					selectionShape = Win.Internal.SelectionShape.CreateSelectionShape(designer);
				}

				// Sections are visited in display order, with group headers from outer to inner
				// and group footers reversed from inner to outer. rowOffset turns each section's
				// local row numbers into global grid rows. For example, with 1 header row, 1 group
				// header row and 2 detail rows, the group footer starts at 4 and the footer at 5.
				// Any exception cancels the transaction and returns an error.
				try
				{
					var reportItem = designer.ReportItem;
					var rowOffset = 0;
					ApplyBorderStyles(reportItem.Header.TableRows, selectionShape, rowOffset, selectedStyle, validatedWidth);
					rowOffset += reportItem.Header.TableRows.Count;
					foreach (PageReportModel.TableGroup item in reportItem.TableGroups)
					{
						ApplyBorderStyles(item.Header.TableRows, selectionShape, rowOffset, selectedStyle, validatedWidth);
						rowOffset += item.Header.TableRows.Count;
					}

					if (reportItem.Details != null)
					{
						ApplyBorderStyles(reportItem.Details.TableRows, selectionShape, rowOffset, selectedStyle, validatedWidth);
						rowOffset += reportItem.Details.TableRows.Count;
					}

					foreach (PageReportModel.TableGroup item in reportItem.TableGroups.Cast<PageReportModel.TableGroup>().Reverse())
					{
						ApplyBorderStyles(item.Footer.TableRows, selectionShape, rowOffset, selectedStyle, validatedWidth);
						rowOffset += item.Footer.TableRows.Count;
					}

					ApplyBorderStyles(reportItem.Footer.TableRows, selectionShape, rowOffset, selectedStyle, validatedWidth);
				}
				catch
				{
					if (transaction != null)
					{
						transaction.Cancel();
					}

					return CommandStatus.CreateExecutionError("Failed to change border style properties");
				}

				if (transaction != null)
				{
					transaction.Commit();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// A column selection takes priority over a row selection, and either is delegated to
			/// the matching delete command. For a cell selection, each cell's content is cleared
			/// within a single transaction. The grid is then reset and the first cell's component
			/// is selected again.
			/// </summary>
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection? args, out ICollection? result)
			{
				result = null;
				var selection = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (selection.Columns != null && selection.Columns.Length != 0)
				{
					return OnDeleteColumns(Array.Empty<object>(), out result);
				}

				if (selection.Rows != null && selection.Rows.Length != 0)
				{
					return OnDeleteRows(Array.Empty<object>(), out result);
				}

				if (selection.Cells == null || selection.Cells.Length == 0)
				{
					return CommandStatus.NoError;
				}

				designer.StartTransaction();
				try
				{
					foreach (var cell in selection.Cells)
					{
						designer.DeleteCellContent(cell);
					}
				}
				finally
				{
					designer.EndTransaction();
				}

				designer.gridUI.Reset(true);

				if (selection.Cells[0].Designer != null)
				{
					designer.SelectionService.SetSelectedComponents(new object[] { selection.Cells[0].Designer.Component }, SelectionTypes.Replace);
				}

				return CommandStatus.NoError;
			}

			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			private CommandStatus OnCopy(ICollection? args, out ICollection? result)
			{
				result = null;

				// With false, the selection is serialized without being removed.
				designer.SerializeSelected(false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Acts only on a cell selection. SerializeSelected(true) removes what it serializes,
			/// and the grid is reset and reselected only when something was actually removed.
			/// </summary>
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			private CommandStatus OnCut(ICollection? args, out ICollection? result)
			{
				result = null;

				var gridSelection = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (gridSelection.Cells == null || gridSelection.Cells.Length == 0)
				{
					return CommandStatus.NoError;
				}

				designer.StartTransaction();
				bool removed;
				try
				{
					removed = designer.SerializeSelected(true);
				}
				finally
				{
					designer.EndTransaction();
				}

				if (removed)
				{
					designer.gridUI.Reset(true);

					if (gridSelection.Cells[0].Designer != null)
					{
						designer.SelectionService.SetSelectedComponents(new object[] { gridSelection.Cells[0].Designer.Component }, SelectionTypes.Replace);
					}
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Pastes only when exactly one cell is selected, which serves as the anchor. The UI
			/// service is fetched before the transaction starts, so that a failure, including an
			/// exception, can be reported from the finally block after EndTransaction receives the
			/// success flag.
			/// </summary>
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection? args, out ICollection? result)
			{
				result = null;

				var gridSelection = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (gridSelection.Cells is null || gridSelection.Cells.Length != 1)
				{
					return CommandStatus.NoError;
				}

				var uiService = (IUIService?)designer.GetDesignerHost()?.GetService(typeof(IUIService));

				designer.StartTransaction();
				bool isOperationSucceeded = false;
				try
				{
					isOperationSucceeded = DeserializeClipboard(gridSelection.Cells[0]);
				}
				finally
				{
					designer.EndTransaction(isOperationSucceeded);
					if (!isOperationSucceeded && uiService != null)
					{
						uiService.ShowMessage(Resources.CommonResources.TableOperationRollbackMessage, Resources.CommonResources.TableOperationCaption, MessageBoxButtons.OK);
					}
				}

				if (isOperationSucceeded)
				{
					designer.gridUI.Reset(true);

					if (gridSelection.Cells[0].Designer != null)
					{
						var cell = gridSelection.Cells[0];
						// For a text box cell, the matrix is rebuilt from the current rows to find
						// the model cell at the anchor's grid position. Its auto-merge setting is
						// then copied onto the designer's shadow property.
						if (cell.Designer is TextBoxDesigner)
						{
							var tableCell = GetMatrix(designer.tableRows.Select(p => p.Row).ToList(), designer.tableColumns.Length)[cell.FirstRow, cell.FirstColumn];
							gridSelection.Cells[0].Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(tableCell).AutoMergeProperty;
						}
						designer.SelectionService.SetSelectedComponents(new object[] { cell.Designer.Component }, SelectionTypes.Replace);
					}
				}

				return CommandStatus.NoError;
			}

			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 293)]
			private CommandStatus OnInsertColumnLeft(ICollection? args, out ICollection? result)
			{
				result = null;

				// The false argument inserts on the left side of the selection.
				// OnInsertColumnRight passes true.
				if (!InsertColumns(false, 1))
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				return CommandStatus.NoError;
			}

			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 294)]
			private CommandStatus OnInsertColumnRight(ICollection? args, out ICollection? result)
			{
				result = null;

				if (!InsertColumns(true, 1))
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Asks the user for a column count. A count of zero or less is treated as a cancel and
			/// returns no error.
			/// </summary>
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 366)]
			private CommandStatus OnInsertMultipleColumns(ICollection? args, out ICollection? result)
			{
				result = null;

				var dlg = new Tools.MultipleColumnsDialog(Component.Site);
				var columnsCount = dlg.GetColumnsCount();

				if (columnsCount <= 0)
				{
					return CommandStatus.NoError;
				}

				if (!InsertColumns(true, columnsCount))
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Does nothing when no column is selected or when every column is selected, so the
			/// table always keeps at least one column.
			/// </summary>
			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 295, "UpdateDeleteColumnStatus")]
			private CommandStatus OnDeleteColumns(ICollection? args, out ICollection? result)
			{
				result = null;

				if (designer == null || designer.ReportItem == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				var selection = ((Win.Internal.IGridDesigner)designer).GetSelection();
				if (selection.Columns == null || selection.Columns.Length == 0 || selection.Columns.Length >= designer.ReportItem.TableColumns.Count)
				{
					return CommandStatus.NoError;
				}

				designer.StartTransaction();
				try
				{
					var isParentGrid = designer.IsParentGrid;
					var zero = designer.DesignerCultureService.ZeroLength;

					// index of the last selected column
					var lastSelectedAfterDelete = -1;

					// The loop walks the selection from its end. When Columns is ascending, higher
					// indices are removed first, which keeps the lower indices valid. zero adds up
					// the widths of the removed columns.
					for (var i = selection.Columns.Length - 1; i >= 0; --i)
					{
						var columnIndex = selection.Columns[i];

						if (lastSelectedAfterDelete < 0)
						{
							lastSelectedAfterDelete = columnIndex;
						}

						// Compute how much our total width will change...
						zero += designer.ReportItem.TableColumns[columnIndex].Width;
						designer.RemoveColumn(columnIndex);
					}

					designer.InitializeColumnsAndRows(isParentGrid, false);

					// Make the selection
					lastSelectedAfterDelete--;

					if (lastSelectedAfterDelete < 0) lastSelectedAfterDelete = 0;
					if (lastSelectedAfterDelete >= designer.ReportItem.TableColumns.Count) lastSelectedAfterDelete = designer.ReportItem.TableColumns.Count - 1;

					designer.gridUI.Reset(true);

					if (designer.SelectionService != null)
					{
						designer.SelectionService.SetSelectedComponents(new object[] { ((Win.Internal.IGridDesigner)designer).GetComponentForColumn(lastSelectedAfterDelete) }, SelectionTypes.Replace);
					}

					// Adjust our width.
					if (!isParentGrid)
					{
						designer.gridUI.AdjustWidth(designer.DesignerCultureService.ZeroLength - zero);
					}
				}
				finally
				{
					// End the transaction
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4160, "UpdateDistributeColumnsStatus")]
			private CommandStatus OnDistributeColumnsEvenly(ICollection? args, out ICollection? result)
			{
				result = null;

				if (designer == null || designer.ReportItem == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				// The grid selection is captured before the change and handed to RestoreSelection
				// afterwards.
				var selectedColumns = GetSelectedColumns();
				if (selectedColumns.Count == 0)
				{
					return CommandStatus.NoError;
				}

				var selectionData = ((Win.Internal.IGridDesigner)designer).GetSelection();
				designer.DistributeColumnsEvenly(selectedColumns!);
				RestoreSelection(selectionData);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The command is enabled only when more than one column is selected. The command
			/// itself still runs with a single column.
			/// </summary>
			private CommandState UpdateDistributeColumnsStatus(int commandId)
			{
				return new CommandState(GetSelectedColumns().Count > 1, false);
			}

			[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4161, "UpdateDistributeRowsStatus")]
			private CommandStatus OnDistributeRowsEvenly(ICollection? args, out ICollection? result)
			{
				result = null;

				if (designer == null || designer.ReportItem == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}

				var selectedRows = GetSelectedRows();
				if (selectedRows.Count == 0)
				{
					return CommandStatus.NoError;
				}

				// The grid selection is captured before the rows are redistributed and handed to
				// RestoreSelection afterwards.
				var selectionData = ((Win.Internal.IGridDesigner)designer).GetSelection();
				designer.DistributeRowsEvenly(selectedRows!);
				RestoreSelection(selectionData);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The command is enabled only when more than one row is selected.
			/// </summary>
			private CommandState UpdateDistributeRowsStatus(int commandId)
			{
				return new CommandState(GetSelectedRows().Count > 1, false);
			}
		}
	}
}
