/*
 * Runs the table designer's smart-tag commands: inserting and deleting rows and groups, showing or
 * hiding group headers and footers, merging and splitting cells, and opening smart panel pages.
 * Each handler takes indexes from selArgs or from the grid selection, edits the table's model
 * collections, then calls InitializeColumnsAndRows to rebuild the designer's rows, resets the grid
 * UI and, when row heights changed, adjusts the grid height. Most model edits sit between
 * StartTransaction/EndTransaction or StartComponentUpdate/EndComponentUpdate inside try/finally,
 * so the closing call still runs when an edit throws. Panel commands set SmartPanelTarget before
 * showing the action UI and set it back to HomePage afterwards, so a later plain smart-tag open
 * lands on the home page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
	public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridDesigner, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		/// <summary>
		/// SmartTag class for TableDesigner
		/// </summary>
		internal sealed partial class TableActionList : TextFormattingDesigner
		{
			/// <summary>
			/// Enables the distribute-rows command only when two or more rows are selected.
			/// GetSelectedRows returns an empty list for a selection it rejects, so such a
			/// selection disables the command too.
			/// </summary>
			private CommandState UpdateDistributeRowsStatus(int cmdId) => new CommandState(GetSelectedRows().Count > 1);

			/// <summary>
			/// Looks up the components behind the rows, columns and cells of a saved selection and
			/// makes them the current selection, replacing what was selected.
			/// </summary>
			private void RestoreSelection(GridSelection selection)
			{
				IGridDesigner grid = designer;
				if (designer.SelectionService == null)
					return;

				var selectedComponentsToRestore = new List<object>();
				if (selection.HasSelectedRows)
					selectedComponentsToRestore.AddRange(selection.Rows.Select(grid.GetComponentForRow));
				if (selection.HasSelectedColumns)
					selectedComponentsToRestore.AddRange(selection.Columns.Select(grid.GetComponentForColumn));
				if (selection.HasSelectedCells)
					selectedComponentsToRestore.AddRange(selection.Cells.Select(cc => cc.Designer.Component));

				// An empty list skips the call, so an empty saved selection leaves the current
				// selection alone instead of clearing it.
				if (selectedComponentsToRestore.Count > 0)
					designer.SelectionService.SetSelectedComponents(selectedComponentsToRestore, SelectionTypes.Replace);
			}

			/// <summary>
			/// Turns the grid's selected row indexes into model TableRow objects through
			/// designer.tableRows. It returns an empty read-only list when no row is selected or
			/// when more rows are selected than the table holds, for example five indexes against
			/// four rows.
			/// </summary>
			private ReadOnlyCollection<PageReportModel.TableRow> GetSelectedRows()
			{
				var rows = ((IGridDesigner) designer).GetSelection().Rows;
				if ((rows == null || rows.Length == 0) || (rows.Length > designer.tableRows.Length))
				{
					return (new PageReportModel.TableRow[] {}).ToList().AsReadOnly();
				}

				return rows.Select(a => designer.tableRows[a].Row).ToList().AsReadOnly();
			}

			/// <summary>
			/// Does the same for columns, mapping indexes into ReportItem.TableColumns and
			/// returning an empty list under the same two conditions.
			/// </summary>
			private ReadOnlyCollection<PageReportModel.TableColumn> GetSelectedColumns()
			{
				var columns = ((IGridDesigner) designer).GetSelection().Columns;
				if ((columns == null || columns.Length == 0) || (columns.Length > designer.ReportItem.TableColumns.Count))
				{
					return (new PageReportModel.TableColumn[] { }).ToList().AsReadOnly();
				}

				return columns.Select(a => designer.ReportItem.TableColumns[a]).ToList().AsReadOnly();
			}

			#region Commands

			/// <summary>
			/// InsertRow reports failure by returning false, and that result becomes a generic
			/// execution error. The argument false places the row above the selection.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 278)]
			private CommandStatus OnInsertRowAbove(ICollection selArgs, out ICollection args)
			{
				args = null;
				if (!InsertRow(false))
					return CommandStatus.CreateExecutionError("Unknown error");

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Same as the above-row command, with true placing the new row below the selection.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 279)]
			private CommandStatus OnInsertRowBelow(ICollection selArgs, out ICollection args)
			{
				args = null;
				if (!InsertRow(true))
					return CommandStatus.CreateExecutionError("Unknown error");

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes the rows given as an int[] in selArgs, or else the selected grid rows. Row
			/// spans are repaired so cells stay aligned, then a nearby row is selected.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 280, nameof(UpdateDeleteRowsStatus))]
			private CommandStatus OnDeleteRows(ICollection selArgs, out ICollection args)
			{
				args = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// A selArgs value that is not an int[], or is empty, falls back to the grid
				// selection.
				var rows = selArgs as int[];
				if (rows == null || rows.Length == 0)
					rows = ((IGridDesigner) designer).GetSelection().Rows;

				// A request that covers as many rows as the table has, or more, does nothing, so
				// the table keeps at least one row.
				if (rows == null || rows.Length == 0 || rows.Length >= designer.tableRows.Length)
					return CommandStatus.NoError;

				designer.StartTransaction();
				try
				{
					// Read before any row is removed, because the value goes to
					// InitializeColumnsAndRows and also decides whether the grid shrinks by the
					// deleted height.
					var detailsExisted = designer.IsParentGrid;
					var deletedHeight = designer.DesignerCultureService.ZeroLength;

					// Ends up holding rows[rows.Length - 1], the first index visited, which is
					// used after the loop to choose the row to select.
					var maxIndex = -1;
					// designer.tableRows is only rebuilt after the loop, so every rows[i] still
					// maps to its original row while rows are being removed from their
					// collections.
					for (var i = rows.Length - 1; i >= 0; i--)
					{
						if (maxIndex < 0)
							maxIndex = rows[i];

						var row = designer.tableRows[rows[i]].Row;

						// Each row belongs to the row collection of its own section or group. A
						// null result skips the row, and its height is not counted.
						var collection = GetParentRowCollection(row);
						if (collection == null)
							continue;

						var rowIndex = collection.IndexOf(row);

						// The code reads a null slot in this row-by-column matrix as a position
						// covered by a span from another cell.
						var cellmatrix = TableDesigner.GetMatrix(collection, table.TableColumns.Count);
						for (var c = 0; c < table.TableColumns.Count; c++)
						{
							var tc = cellmatrix[rowIndex, c];
							var rSearch = rowIndex;
							// A null slot means a cell from an earlier row spans down into this
							// column, so the loop walks up to find that cell. For example, a cell
							// in row 1 with RowSpan 3 covers rows 2 and 3, so deleting row 3 finds
							// it with rSearch at 1.
							if (tc == null)
							{
								while (rSearch != 0 && cellmatrix[rSearch, c] == null)
									rSearch--;

								tc = cellmatrix[rSearch, c];
							}

							// A spanning cell loses one row. A cell with span 1 is dropped
							// together with its row.
							if (tc.RowSpan > 1)
							{
								// cut rowspan
								tc.RowSpan--;
								// When the spanning cell starts in the row being deleted, it moves
								// to the next row of the collection so it survives. If it starts
								// higher up, its own row remains and only its span shrinks.
								if (rSearch == rowIndex)
								{
									// transfer cell to next row
									var rowNext = collection[rSearch + 1];
									// Looks for the first column at or after c where the next row
									// has a cell of its own, and inserts tc before that cell to
									// keep left-to-right order. If there is none, tc is appended.
									// For example, with four columns and only column 3 occupied in
									// the next row, c = 1 stops at 3.
									var cSearch = c;
									while (cSearch != table.TableColumns.Count && cellmatrix[rSearch + 1, cSearch] == null)
										cSearch++;

									if (cSearch == table.TableColumns.Count)
										rowNext.TableCells.Add(tc);
									else
									{
										var cellTemp = cellmatrix[rSearch + 1, cSearch];
										var index = rowNext.TableCells.IndexOf(cellTemp);
										rowNext.TableCells.Insert(index, tc);
									}
								}
							}
							// Steps over the columns covered by this cell so a merged cell is
							// handled once. ColSpan 2 at c = 1 resumes the loop at c = 3.
							c += tc.ColSpan - 1;
						}

						// The total of removed heights is used later to shrink the grid.
						deletedHeight += row.Height;
						collection.Remove(row);
						designer.DestroyRowCells(row);
					}
					// From here on tableRows is rebuilt from the model, and row indexes refer to
					// the new layout.
					designer.InitializeColumnsAndRows(false, detailsExisted);
					// Selects the row just above the last listed index, clamped to the new row
					// count. Deleting {2,3} from six rows turns maxIndex 3 into 2, which is valid
					// among the four rows left. Deleting {0} gives -1, which is clamped to 0.
					if (--maxIndex < 0)
						maxIndex = 0;
					if (maxIndex >= designer.tableRows.Length)
						maxIndex = designer.tableRows.Length - 1;
					designer.gridUI.Reset(true);
					if (designer.SelectionService != null)
						designer.SelectionService.SetSelectedComponents(new[] { ((IGridDesigner) designer).GetComponentForRow(maxIndex) },
							SelectionTypes.Replace);

					// The grid shrinks only when IsParentGrid was false before deletion. The delta
					// is passed as zero minus the total, making it negative.
					if (!detailsExisted)
						designer.gridUI.AdjustHeight(designer.DesignerCultureService.ZeroLength - deletedHeight);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Adds a group with one default header row and one default footer row. Without an
			/// index in selArgs, the position comes from the first selected row and the edit runs
			/// inside a component update.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 290)]
			private CommandStatus OnInsertGroup(ICollection selArgs, out ICollection args)
			{
				// noGroupIndex covers null, non-int[] and empty selArgs. callFromSmartPanels is
				// true only for null selArgs, and only that case opens the groups panel
				// afterwards.
				var noGroupIndex = selArgs == null || !(selArgs is int[]) || ((int[]) selArgs).Length == 0;
				var callFromSmartPanels = selArgs == null; 

				args = null;

				if (designer == null || designer.ReportItem == null || designer.tableRows == null)
					return CommandStatus.CreateExecutionError("Unknown error");

				int groupIndex;
				var rowIndex = -1;

				// insert group above selected row ("at context menu")
				if (noGroupIndex)
				{
					var selection = ((IGridDesigner) designer).GetSelection();
					if (selection.Rows == null || selection.Rows.Length == 0 ||
					    designer.tableRows.Length < selection.Rows[0])
					{
						return CommandStatus.CreateExecutionError("Unknown error");
					}

					rowIndex = selection.Rows[0];

					// A details row appends the group after all existing groups, since groupIndex
					// becomes TableGroups.Count. A group row or a table header or footer row uses
					// its GroupNumber, and any other row uses 0. Group numbers are one-based, so a
					// row in group 1 inserts at index 1, directly after that group.
					var row = designer.tableRows[rowIndex];
					if (row.TableSection == TableSection.Details)
						groupIndex = table.TableGroups.Count;
					else if (row.GroupNumber != 0 || row.TableSection == TableSection.Header ||
					         row.TableSection == TableSection.Footer)
						groupIndex = designer.tableRows[rowIndex].GroupNumber;
					else
						groupIndex = 0;

					if (groupIndex < 0)
						groupIndex = 0;
				}
				else groupIndex = ((int[]) selArgs)[0];

				//insert new group below specified group ("insert group" command)

				if (groupIndex < 0) 
					groupIndex = 0;

				// Only the selection-driven path opens an update scope here. When an explicit
				// index is passed, no scope is opened.
				if (noGroupIndex)
					designer.StartComponentUpdate();

				try
				{
					// Builds the group with a default name and design-time defaults. The heights
					// of its two default rows add up to deltaHeigth, which later grows the grid.
					var newGrp = new TableGroup();
					newGrp.Grouping.Name = designer.GetDefaultTableGroupName();
					DesignerHost2.SetDesignTimeDefaults(newGrp);
					var row = designer.InitializeDefaultRow();
					var deltaHeigth = row.Height;
					newGrp.Header = new Header();
					newGrp.Header.TableRows.Add(row);
					row = designer.InitializeDefaultRow();
					deltaHeigth += row.Height;
					newGrp.Footer = new Footer();
					newGrp.Footer.TableRows.Add(row);
					
					// An index at or past the end appends the group. Add's return value replaces
					// groupIndex, so SelectedGroupIndex below names the group's actual position.
					if (groupIndex >= designer.ReportItem.TableGroups.Count)
					{
						groupIndex = designer.ReportItem.TableGroups.Add(newGrp);
					}
					else
					{
						designer.ReportItem.TableGroups.Insert(groupIndex, newGrp);
					}

					// After the rebuild, row rowIndex is selected, or row 0 when the index came
					// from selArgs.
					designer.InitializeColumnsAndRows(false, false);
					designer.gridUI.Reset(true);

					// go to group member
					designer.SelectionService.SetSelectedComponents(
						new[] { ((IGridDesigner) designer).GetComponentForRow(rowIndex >= 0 ? rowIndex : 0) }, SelectionTypes.Replace);

					designer.gridUI.AdjustHeight(deltaHeigth);

					// command was invoked from context menu -> "insert group" command and we need to open edit group UI
					// if command was invoked from the UI already -> required dps are already opened
					if (callFromSmartPanels)
					{
						// Points the smart panel at the groups page and the new group, shows the
						// action UI, then resets the target to HomePage.
						designer.SmartPanelTarget = SmartPanelPage.TableGroups;
						designer.SelectedGroupIndex = groupIndex;

						// As in the other panel commands, an empty Details object is created if
						// missing before the panels are shown.
						if (designer.ReportItem.Details == null)
							designer.ReportItem.Details = new Details();

						DesignerActionUIService svc = null;

						if (Component != null && Component.Site != null)
						{
							svc = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						}

						svc.ShowUI(Component);
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				finally
				{
					if (noGroupIndex)
						designer.EndComponentUpdate();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Turns selected grid row indexes into distinct zero-based group indexes. Out-of-range
			/// indexes and rows with GroupNumber 0 are skipped. Rows with group numbers {1,1,0,3}
			/// give {0,2}.
			/// </summary>
			internal static int[] GetDeleteGroupIndexes(TableRow[] tableRows, int[] selectedRows)
			{
				var rows = new List<int>();
				foreach (var selectedRow in selectedRows)
				{
					if (selectedRow < 0 || selectedRow >= tableRows.Length)
						continue;

					var row = tableRows[selectedRow];
					if (row.GroupNumber != 0)
						rows.Add(row.GroupNumber - 1);
				}

				return rows.Distinct().ToArray();
			}

			/// <summary>
			/// Deletes the groups listed as integers in selArgs, or else the groups of the selected
			/// rows.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 292, nameof(UpdateDeleteGroupsStatus))]
			private CommandStatus OnDeleteGroups(ICollection selArgs, out ICollection args)
			{
				args = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// Unless TableExtension.HasDefaultCollection returns true, at least two groups
				// must exist before any can be deleted.
				if (!TableExtension.HasDefaultCollection(designer.ReportItem) && designer.ReportItem.TableGroups.Count <= 1)
					return CommandStatus.CreateExecutionError("Invalid call to DeleteGroups");

				var selection = ((IGridDesigner) designer).GetSelection();

				if (selection.Rows == null || selection.Rows.Length == 0)
					return CommandStatus.CreateExecutionError("Invalid selection");

				// Explicit indexes take precedence, but the check above still requires at least
				// one selected row.
				var groupsIndex = selArgs != null && selArgs.Count > 0
					? selArgs.Cast<int>().ToArray()
					: GetDeleteGroupIndexes(designer.tableRows, selection.Rows);

				// DeleteGroups removes the groups inside a single transaction.
				designer.StartTransaction();
				designer.DeleteGroups(groupsIndex);
				designer.EndTransaction();
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Toggles a group header. Existing rows are all removed and their cells destroyed,
			/// giving a negative height delta. Otherwise one default row is added, giving a
			/// positive delta. For example, two rows of height h give deltaH of -2h.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0xF011)]
			private CommandStatus OnToggleTableGroupHeaderInclude(ICollection selArgs, out ICollection args)
			{
				args = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				// selArgs must hold exactly one group index as an int[]. Anything else makes the
				// command do nothing.
				if (null == selArgs || selArgs.Count != 1)
					return CommandStatus.NoError;

				var groupIndex = ((int[]) selArgs)[0];

				// An index past the last group is ignored.
				if (designer.ReportItem.TableGroups.Count - 1 < groupIndex)
					return CommandStatus.NoError;

				var targetGroup = designer.ReportItem.TableGroups[groupIndex];
				if (null == targetGroup)
					return CommandStatus.NoError;

				designer.StartTransaction();
				try
				{
					var deltaH = designer.DesignerCultureService.ZeroLength;

					if (targetGroup.Header.TableRows.Count > 0)
					{
						foreach (var r in targetGroup.Header.TableRows)
						{
							deltaH -= r.Height;
							designer.DestroyRowCells(r);
						}

						targetGroup.Header.TableRows.Clear();
					}
					else
					{
						// add default row 
						var dr = designer.InitializeDefaultRow();
						deltaH = dr.Height;
						targetGroup.Header.TableRows.Add(dr);
					}

					// The grid is rebuilt and reset before its height changes by deltaH.
					designer.InitializeColumnsAndRows(false, false);
					designer.gridUI.Reset(true);
					designer.gridUI.AdjustHeight(deltaH);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// The footer counterpart of the header toggle. The index rules, height delta and
			/// rebuild order are the same, applied to Footer.TableRows.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0xF012)]
			private CommandStatus OnToggleTableGroupFooterInclude(ICollection selArgs, out ICollection args)
			{
				args = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				if (null == selArgs || selArgs.Count != 1)
					return CommandStatus.NoError;

				var groupIndex = ((int[]) selArgs)[0];

				if (designer.ReportItem.TableGroups.Count - 1 < groupIndex)
					return CommandStatus.NoError;

				var targetGroup = designer.ReportItem.TableGroups[groupIndex];
				if (null == targetGroup)
					return CommandStatus.NoError;

				designer.StartTransaction();

				try
				{
					var deltaH = designer.DesignerCultureService.ZeroLength;

					if (targetGroup.Footer.TableRows.Count > 0)
					{
						foreach (var r in targetGroup.Footer.TableRows)
						{
							deltaH -= r.Height;
							designer.DestroyRowCells(r);
						}

						targetGroup.Footer.TableRows.Clear();
					}
					else
					{
						// add default row 
						var dr = designer.InitializeDefaultRow();
						deltaH = dr.Height;
						targetGroup.Footer.TableRows.Add(dr);
					}

					designer.InitializeColumnsAndRows(false, false);
					designer.gridUI.Reset(true);
					designer.gridUI.AdjustHeight(deltaH);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the smart panel for the group of the first selected row. GroupNumber 0 opens
			/// the detail-group page. Any other value opens the groups page at GroupNumber - 1,
			/// because group numbers are one-based.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 291, nameof(UpdateEditGroupStatus))]
			private CommandStatus OnEditGroup(ICollection selArgs, out ICollection args)
			{
				args = null;
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				var selection = ((IGridDesigner) designer).GetSelection();
				if (selection.Rows == null || selection.Rows.Length == 0)
					return CommandStatus.CreateExecutionError("Invalid selection");

				var rowIndex = selection.Rows[0];
				var groupIndex = designer.tableRows[rowIndex].GroupNumber;
				if (groupIndex == 0)
				{
					designer.SmartPanelTarget = SmartPanelPage.DetailGroup;
				}
				else
				{
					designer.SmartPanelTarget = SmartPanelPage.TableGroups;
					designer.SelectedGroupIndex = groupIndex - 1;
				}

				if (designer.ReportItem.Details == null)
					designer.ReportItem.Details = new Details();

				DesignerActionUIService svc = null;

				if (Component != null && Component.Site != null)
				{
					svc = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}

				svc.ShowUI(Component);

				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The status handler named in the attribute controls when this command is enabled. The
			/// header's row collection goes to ResetCollectionRows.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 281, nameof(UpdateTableHeaderStatus))]
			private CommandStatus OnTableHeader(ICollection selArgs, out ICollection args)
			{
				args = null;
				ResetCollectionRows(designer.ReportItem.Header.TableRows);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 289, nameof(UpdateTableFooterStatus))]
			private CommandStatus OnTableFooter(ICollection selArgs, out ICollection args)
			{
				args = null;
				ResetCollectionRows(designer.ReportItem.Footer.TableRows);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Details is created if null so ResetCollectionRows has a collection to work on. It is
			/// set back to null when it ends up with no rows, so an empty details section does not
			/// stay in the model.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 288, nameof(UpdateTableDetailsStatus))]
			private CommandStatus OnTableDetails(ICollection selArgs, out ICollection args)
			{
				args = null;
				if (designer.ReportItem.Details == null)
					designer.ReportItem.Details = new Details();
				ResetCollectionRows(designer.ReportItem.Details.TableRows);
				if (designer.ReportItem.Details != null && designer.ReportItem.Details.TableRows.Count == 0)
					designer.ReportItem.Details = null;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Returns the model rows for the inclusive range Start..End of tableRows. GetRows(0,
			/// 2) returns three rows, and End must be less than tableRows.Length.
			/// </summary>
			private List<PageReportModel.TableRow> GetRows(int Start, int End)
			{
				var lst = new List<PageReportModel.TableRow>();
				for (var i = Start; i <= End; i++)
				{
					var r = designer.tableRows[i].Row;
					lst.Add(r);
				}

				return lst;
			}

			/// <summary>
			/// Merges the selected cells. Cells are grouped by section and group number, so a merge
			/// never crosses sections, and each group gives one merged cell.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 296, nameof(UpdateMergeCellsStatus))]
			private CommandStatus OnMergeCells(ICollection selArgs, out ICollection args)
			{
				args = null;

				var selection = ((IGridDesigner) designer).GetSelection();

				//divide by section and group (make cells from one section and group together) 
				var div = selection.Cells.GroupBy(cc =>
				{
					var row = designer.tableRows[cc.FirstRow];
					return (row.TableSection, row.GroupNumber);
				});

				var inserted = new List<ReportItem>();

				designer.StartTransaction();
				try
				{
					// for every section/group pair do separate cell group merging 
					foreach (var cg in div)
					{
						// The matrix is built from rows 0 through EndRow, so grid row indexes from
						// the range can index it directly.
						var range = new CellRange(cg.ToList());

						var cellMatrix = GetMatrix(GetRows(0, range.EndRow), table.TableColumns.Count);

						// The top-left cell survives and takes the span. Every other distinct cell
						// in the range has its report item destroyed and is removed from its row.
						var cellt = cellMatrix[range.StartRow, range.StartColumn];
						for (var r = range.StartRow; r <= range.EndRow; r++)
						{
							var row = designer.tableRows[r].Row;

							for (var c = range.EndColumn; c >= range.StartColumn; c--)
							{
								var cell = cellMatrix[r, c];
								// ReferenceEquals leaves out the surviving cell. Null slots are
								// positions covered by a span and have nothing to remove.
								if (cell != null && !ReferenceEquals(cellt, cell))
								{
									if (cell.ReportItems != null && cell.ReportItems.Count > 0)
										ReportDesignHelpers.DestroyRecursively(
											designer.GetDesignerHost(), 
											cell.ReportItems[0], 
											null as FixedPageDesigner
											);

									row.TableCells.Remove(cell);
								}
							}
						}

						// A range over rows 2..4 and columns 1..2 gives RowSpan 3 and ColSpan 2.
						cellt.RowSpan = range.EndRow - range.StartRow + 1;
						cellt.ColSpan = range.EndColumn - range.StartColumn + 1;

						// The surviving cell's first report item is collected so that merged cells
						// become the new selection.
						inserted.Add(cellt.ReportItems[0]);
					}

					designer.InitializeColumnsAndRows(false, false);
					designer.gridUI.Reset(true);

					if (inserted.Count > 0)
						designer.SelectionService.SetSelectedComponents(inserted, SelectionTypes.Replace);
					else
						designer.SelectionService.SetSelectedComponents(null);

					designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the smart panels on the page chosen by the command id from the execution
			/// context. Ids 397 and 28 pick HomePage, and 0xF007 picks Filters.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x1c)]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 0xF007)]
			private CommandStatus OnInvokeSmartPanels(ICollection selArgs, out ICollection args)
			{
				var cmdDetails = PeekExecutionContext() as CommandID;
				args = null;

				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				if (cmdDetails.ID == 397 || cmdDetails.ID == 28)
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
				else if (cmdDetails.ID == 0xF007)
					designer.SmartPanelTarget = SmartPanelPage.Filters;

				if (designer.ReportItem.Details == null)
					designer.ReportItem.Details = new Details();

				if (Component != null && Component.Site != null)
				{
					DesignerActionUIService svc = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					svc.ShowUI(Component);
				}

				designer.SmartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Shows the action page only when the component is sited, and resets the target to
			/// HomePage after the UI call.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61472)]
			private CommandStatus OnEditAction(ICollection selArgs, out ICollection args)
			{
				var cmdDetails = PeekExecutionContext() as CommandID;
				args = null;

				if (cmdDetails == null)
					return CommandStatus.UnsupportedCommand;

				if (cmdDetails.ID == 61472)
				{
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (Component != null && Component.Site != null)
					{
						var svc = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						svc?.ShowUI(Component);
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Rebuilds rows and columns from the current model and resets the grid with false. The
			/// model is not changed, so no transaction is opened.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61462)]
			private CommandStatus OnUpdateTable(ICollection selArgs, out ICollection args)
			{
				args = null;
				designer.InitializeColumnsAndRows(false, false);
				designer.gridUI.Reset(false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Passes each selected cell that covers more than one row or column to SplitCell. The
			/// components it creates become the new selection, and single-slot cells are skipped.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 297)]
			private CommandStatus OnSplitCells(ICollection selArgs, out ICollection args)
			{
				args = null;
				if (designer == null || designer.ReportItem == null)
					return CommandStatus.NoError;

				var selection = ((IGridDesigner) designer).GetSelection();
				if (selection.Cells == null || selection.Cells.Length == 0)
					return CommandStatus.NoError;

				designer.StartTransaction();
				try
				{
					var createdComponents = new List<ReportItem>();
					for (var i = 0; i < selection.Cells.Length; i++)
					{
						if (selection.Cells[i].FirstColumn == selection.Cells[i].LastColumn
							&& selection.Cells[i].FirstRow == selection.Cells[i].LastRow)
						{
							continue;
						}

						SplitCell(selection.Cells[i], createdComponents);
					}
					
					designer.InitializeColumnsAndRows(false, false);
					designer.SelectionService.SetSelectedComponents(null);
					designer.gridUI.Reset(true);
					if (createdComponents.Count > 0)
					{
						designer.SelectionService.SetSelectedComponents(createdComponents, SelectionTypes.Replace);
					}
					else
					{
						designer.SelectionService.SetSelectedComponents(null);
					}
					designer.BehaviorService.Invalidate(designer.ControlGlyph.Bounds);
				}
				finally
				{
					designer.EndTransaction();
				}

				return CommandStatus.NoError;
			}

			#endregion
		}
	}
}
