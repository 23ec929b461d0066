/*
 * Provides the table's smart-tag action list and the command handlers for table editing: outside
 * borders, delete, cut, copy, paste, inserting and deleting columns, and evening out column and
 * row sizes. Each handler reads the current grid selection from the owning TableDesigner through
 * IGridDesigner and changes the model inside a designer transaction. Most handlers then reset the
 * grid UI and select a component again. Handlers report their outcome as a CommandStatus, and a
 * command's UICommand attribute may name a status method such as UpdateDistributeColumnsStatus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using resources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	partial class TableDesigner
	{
		internal sealed partial class TableActionList : TextFormattingDesigner
		{
			/// <summary>
			/// The designer's table model, captured once at construction.
			/// </summary>
			private readonly GrapeCity.ActiveReports.PageReportModel.Table table;
			private readonly TableDesigner designer;
			/// <summary>
			/// Filled on first use by DataObjectService.
			/// </summary>
			private DataObjectNavigatorService2 dataObjectService;

			/// <summary>
			/// Throws when the designer has no table report item, so the other members can rely on
			/// table being set.
			/// </summary>
			public TableActionList(TableDesigner designer) :
				base(designer.Component)
			{
				this.designer = designer;
				this.table = designer.ReportItem;

				if (this.table == null)
					throw new ArgumentException(@"designer");
			}

			/// <summary>
			/// Sorted list of actions currently supported for the table.
			/// </summary>
			/// <returns>The collection of tasks to be displayed in smart tag</returns>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// Starts with the Appearance and Data headers, then adds table property items and
				// the designer's general actions. Command items inferred from this list are added
				// last.
				var retval = new DesignerActionItemCollection();
				retval.Add(new DesignerActionHeaderItem("Appearance"));
				retval.Add(new DesignerActionHeaderItem("Data"));

				foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
				{
					// Each property item is bound to the designer itself when the descriptor
					// belongs to TableDesigner, and otherwise to the table report item.
					if (IsDesignerProperty(pd, typeof(GrapeCity.ActiveReports.PageReportModel.Table)))
						retval.Add(
							new DesignerActionPropertyItem(pd, pd.ComponentType == typeof(TableDesigner) ? (IComponent)designer : designer.ReportItem));
				}

				foreach (var action in designer.GetGeneralActionList(this))
				{
					retval.Add(action);
				}

				InferCommandItems(this, retval);
				return retval;
			}

			private DataObjectNavigatorService2 DataObjectService
			{
				// If the service is unavailable the field stays null, so the lookup is repeated on
				// later reads.
				get { return this.dataObjectService ?? (this.dataObjectService = this.GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2); }
			}

			#region Table commands

			/// <summary>
			/// Expects exactly two parameters, an int followed by a BorderSpec; anything else
			/// returns an execution error before the report is touched. The spec's width is
			/// validated before use. With no rows, columns or cells selected, the shape covers the
			/// whole grid; otherwise it follows the selection. Every row section is updated inside
			/// one transaction, which is cancelled on any exception and committed otherwise.
			/// </summary>
			[UICommand(
				"15A1F97F-378D-43FA-BF6C-171F3B473B29",
				271
			)]
			CommandStatus OnOutsideBorderStyles(ICollection inParams, out ICollection outObject)
			{
				outObject = null;
				object[] buffer = new object[2];
				if (inParams == null || inParams.Count != 2)
					return CommandStatus.CreateExecutionError("Invalid parameters");
				inParams.CopyTo(buffer, 0);
				if (!(buffer[0] is int) || !(buffer[1] is BorderDefaults.BorderSpec))
					return CommandStatus.CreateExecutionError("Invalid parameters");

				IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
				DesignerTransaction transaction = null;
				if (host != null)
					transaction = host.CreateTransaction();
				var borderStyles = (BorderDefaults.BorderSpec)buffer[1];
				var borderWidth = BorderDefaults.ValidateWidth(borderStyles.Width);
				SelectionShape selectionShape;
				// This local is the owning TableDesigner viewed as IGridDesigner and hides the
				// field of the same name within this method.
				IGridDesigner designer = this.designer;
				GridSelection selection = designer.GetSelection();
				if (selection.Columns.Length == 0 && selection.Rows.Length == 0 && selection.Cells.Length == 0)
					selectionShape = SelectionShape.CreateSelectionShape(designer.RowHeights.Count, designer.ColumnWidths.Count);
				else
					selectionShape = SelectionShape.CreateSelectionShape(designer);
				try
				{
					GrapeCity.ActiveReports.PageReportModel.Table table = this.designer.ReportItem;
					// Rows are walked in display order: table header, each group header, details,
					// each group footer inner-first, then the table footer. The running row number must match
					// grid row indexes, so reordering these calls would put borders on the wrong
					// rows.
					int rowNumber = 0;
					ApplyBorderStyles(table.Header.TableRows, selectionShape, rowNumber, borderStyles, borderWidth);
					rowNumber += table.Header.TableRows.Count;
					foreach (TableGroup group in table.TableGroups)
					{
						ApplyBorderStyles(group.Header.TableRows, selectionShape, rowNumber, borderStyles, borderWidth);
						rowNumber += group.Header.TableRows.Count;
					}

					if (table.Details != null)
					{
						ApplyBorderStyles(table.Details.TableRows, selectionShape, rowNumber, borderStyles, borderWidth);
						rowNumber += table.Details.TableRows.Count;
					}

					foreach (TableGroup group in table.TableGroups.Cast<TableGroup>().Reverse())
					{
						ApplyBorderStyles(group.Footer.TableRows, selectionShape, rowNumber, borderStyles, borderWidth);
						rowNumber += group.Footer.TableRows.Count;
					}
					ApplyBorderStyles(table.Footer.TableRows, selectionShape, rowNumber, borderStyles, borderWidth);
				}
				catch
				{
					if (transaction != null)
					{
						transaction.Cancel();
					}

					return CommandStatus.CreateExecutionError(
						"Failed to change border style properties"
					);
				}

				if (transaction != null)
				{
					transaction.Commit();
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes by priority: selected columns first, then selected rows, and only otherwise
			/// the content of the selected cells. Cell content is deleted through DeleteCellContent
			/// inside one transaction.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, @"UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection inParams, out ICollection outObj)
			{
				outObj = null;
				GridSelection selection = ((IGridDesigner)this.designer).GetSelection();
				if (selection.Columns != null && selection.Columns.Length != 0)
					return OnDeleteColumns(new object[0], out outObj);
				if (selection.Rows != null && selection.Rows.Length != 0)
					return OnDeleteRows(new object[0], out outObj);
				if (selection.Cells == null || selection.Cells.Length == 0)
					return CommandStatus.NoError;
				designer.StartTransaction();
				try
				{
					foreach (CellRange2 cell in selection.Cells)
						designer.DeleteCellContent(cell);
				}
				finally
				{
					designer.EndTransaction();
				}
				// After deletion the grid UI is reset, and the first selected cell's component is
				// selected again if that cell still has a designer.
				designer.gridUI.Reset(true);
				if (selection.Cells[0].Designer != null)
					designer.SelectionService.SetSelectedComponents(new IComponent[] { selection.Cells[0].Designer.Component },
						SelectionTypes.Replace);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Copy passes false to SerializeSelected and runs without a transaction, while Cut
			/// passes true inside one.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, @"UpdateCopyCutStatus")]
			private CommandStatus OnCopy(ICollection inParams, out ICollection outObj)
			{
				outObj = null;
				designer.SerializeSelected(false);
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, @"UpdateCopyCutStatus")]
			private CommandStatus OnCut(ICollection inParams, out ICollection outObj)
			{
				outObj = null;
				// Only cell selections are cut; a row or column selection alone makes the command
				// do nothing. The grid reset and reselection happen only when serialization
				// reports success.
				GridSelection selection = ((IGridDesigner)this.designer).GetSelection();
				if (selection.Cells == null || selection.Cells.Length == 0)
					return CommandStatus.NoError;
				designer.StartTransaction();
				bool success;
				try
				{
					success = designer.SerializeSelected(true);
				}
				finally
				{
					designer.EndTransaction();
				}
				if (success)
				{
					designer.gridUI.Reset(true);
					if (selection.Cells[0].Designer != null)
						designer.SelectionService.SetSelectedComponents(new Object[] { selection.Cells[0].Designer.Component },
							SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, @"UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection inParams, out ICollection outObj)
			{
				outObj = null;
				GridSelection selection = ((IGridDesigner)this.designer).GetSelection();
				// Pasting needs exactly one target cell; zero or several selected cells do
				// nothing.
				if (selection.Cells == null || selection.Cells.Length != 1)
					return CommandStatus.NoError;
				IUIService uiService =
					(IUIService)this.designer.GetDesignerHost().GetService(typeof(IUIService));
				this.designer.StartTransaction();
				bool success = false;
				try
				{
					success = DeserializeClipboard(selection.Cells[0]);
				}
				finally
				{
					// The success flag is passed to EndTransaction. On failure, a rollback message
					// is shown when an IUIService is available.
					this.designer.EndTransaction(success);
					if (!success && uiService != null)
					{
						uiService.ShowMessage(resources.TableOperationRollbackMessage, resources.TableOperationCaption,
							MessageBoxButtons.OK);
					}
				}

				if (success)
				{
					this.designer.gridUI.Reset(true);
					if (selection.Cells[0].Designer != null)
					{
						var cell = selection.Cells[0];
						if (cell.Designer is TextBoxDesigner)
						{
							// For a text box, the current designer rows are rebuilt into a matrix
							// to find the TableCell at the pasted cell's first row and column.
							// That cell's AutoMergeProperty is then copied into the designer's
							// AutoMergeMode shadow property.
							var tc = GetMatrix(this.designer.tableRows.Select(tr => tr.Row).ToList(), this.designer.tableColumns.Length)[cell.FirstRow, cell.FirstColumn];
							selection.Cells[0].Designer.ShadowProperties["AutoMergeMode"] = new TableCellDesigner(tc).AutoMergeProperty;
						}
						this.designer.SelectionService.SetSelectedComponents(new IComponent[] { cell.Designer.Component },
							SelectionTypes.Replace);
					}
				}
				return CommandStatus.NoError;
			}

			#region Table column and row commands

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 293)]
			private CommandStatus OnInsertColumnLeft(ICollection inParams, out ICollection outObject)
			{
				outObject = null;
				// InsertColumns takes false for the left side and true for the right, one column
				// each. A false result becomes an execution error.
				return InsertColumns(false, 1) ? CommandStatus.NoError : CommandStatus.CreateExecutionError("Unknown error");
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 294)]
			private CommandStatus OnInsertColumnRight(ICollection inParams, out ICollection outObject)
			{
				outObject = null;
				return InsertColumns(true, 1) ? CommandStatus.NoError : CommandStatus.CreateExecutionError("Unknown error");
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 366)]
			private CommandStatus OnInsertMultipleColumns(ICollection inParams, out ICollection outObject)
			{
				outObject = null;

				MultipleColumnsDialog dialog = new MultipleColumnsDialog(this.Component.Site);

				// A count of zero or less inserts nothing and is not an error; positive counts are
				// inserted on the right side.
				var count = dialog.GetColumnsCount();
				if (count <= 0)
					return CommandStatus.NoError;

				return InsertColumns(true, count) ? CommandStatus.NoError : CommandStatus.CreateExecutionError("Unknown error");
			}

			/// <summary>
			/// Deletes the selected columns inside one transaction. A selection covering every
			/// column is ignored, so the table keeps at least one column.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 295, @"UpdateDeleteColumnStatus")]
			private CommandStatus OnDeleteColumns(ICollection inParams, out ICollection outObject)
			{
				outObject = null;
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				GridSelection selection = ((IGridDesigner)designer).GetSelection();
				if (selection.Columns == null || selection.Columns.Length == 0 ||
						selection.Columns.Length >= designer.ReportItem.TableColumns.Count)
					return CommandStatus.NoError;
				designer.StartTransaction();
				try
				{
					var fDesignWithoutBeginUpdate = designer.IsParentGrid;
					Length totalToStretch = designer.DesignerCultureService.ZeroLength;
					int minColumn = -1;
					// Walks the selection from its last entry back to its first. With an ascending
					// selection, removing the later columns first keeps the earlier indexes valid.
					// The widths of removed columns are summed into totalToStretch.
					for (int i = selection.Columns.Length - 1; i >= 0; i--)
					{
						int column = selection.Columns[i];
						// minColumn takes the first index visited, which is the last entry of the
						// selection.
						if (minColumn < 0)
							minColumn = column;
						totalToStretch += designer.ReportItem.TableColumns[column].Width;
						designer.RemoveColumn(column);
					}

					designer.InitializeColumnsAndRows(fDesignWithoutBeginUpdate, false);
					// The column before that one is selected next, clamped to the remaining range.
					// Example: with 5 columns and selection [3, 4], minColumn 4 becomes 3, and
					// with 3 columns left it is clamped to 2.
					if (--minColumn < 0)
						minColumn = 0;
					if (minColumn >= designer.ReportItem.TableColumns.Count)
						minColumn = designer.ReportItem.TableColumns.Count - 1;
					designer.gridUI.Reset(true);
					if (designer.SelectionService != null)
						designer.SelectionService.SetSelectedComponents(new object[] { ((IGridDesigner)designer).GetComponentForColumn(minColumn) },
							SelectionTypes.Replace);
					// Outside a parent grid, the table is narrowed by the summed width of the
					// removed columns.
					if (!fDesignWithoutBeginUpdate)
						designer.gridUI.AdjustWidth(designer.DesignerCultureService.ZeroLength - totalToStretch);
				}
				finally
				{
					designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4160, @"UpdateDistributeColumnsStatus")]
			private CommandStatus OnDistributeColumnsEvenly(ICollection inParams, out ICollection outObject)
			{
				outObject = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.CreateExecutionError("Unknown error");

				var columns = GetSelectedColumns();
				if (columns.Count == 0) return CommandStatus.NoError;

				// The selection is captured before redistributing and restored afterwards with
				// RestoreSelection.
				var selection = ((IGridDesigner)designer).GetSelection();
				designer.DistributeColumnsEvenly(columns);
				RestoreSelection(selection);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The state's first argument is true only when more than one column is selected; the
			/// second is always false.
			/// </summary>
			private CommandState UpdateDistributeColumnsStatus(int id)
			{
				return new CommandState(
						GetSelectedColumns().Count > 1, false);
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4161, @"UpdateDistributeRowsStatus")]
			private CommandStatus OnDistributeRowsEvenly(ICollection inParams, out ICollection outObject)
			{
				outObject = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.CreateExecutionError("Unknown error");

				var rows = GetSelectedRows();
				if (rows.Count == 0) return CommandStatus.NoError;

				// Rows use the same capture-and-restore of the selection as columns.
				var selection = ((IGridDesigner)designer).GetSelection();
				designer.DistributeRowsEvenly(rows);
				RestoreSelection(selection);
				return CommandStatus.NoError;
			}

			#endregion

			#endregion
		}
	}
}
