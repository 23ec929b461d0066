/*
 * Private helpers of the matrix designer's action list. Status callbacks derive each command's
 * three CommandState flags from the selected cell's type, whether the designer sits in a parent
 * grid, and the clipboard contents. Subtotal toggles add or remove a single "Total" text box in a
 * dynamic row or column group. Delete helpers remove a whole dynamic row or column grouping. Every
 * mutating helper keeps the same order: change the report model, rebuild grid data with
 * InitializeGridData, reset gridUI, move the selection when needed, and only then resize the
 * matrix by the delta captured earlier.
 */
using GrapeCity.ActiveReports.Definition.Page;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Document;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Document.DesignerActions;
using GrapeCity.ActiveReports.PageReportModel.ChartItem;
using ARCHART = GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Properties;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Documents;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	[ToolboxItem(false)]
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider,
		IFixedSizeDesigner, IWizardProvider
	{
		internal sealed partial class MatrixActionList : ComponentActionList2
		{

			#region Private Helper Methods

			/// <summary>
			/// Add column is offered only on a static column group or details cell. Both flags drop
			/// inside a parent grid, while the second flag ignores the cell type.
			/// </summary>
			private CommandState UpdateAddColumnStatus(int command)
			{
				MatrixCellType cellType = this.designer.GetSelectedCellType();
				return new CommandState(!this.designer.IsParentGrid && (cellType == MatrixCellType.StaticColumnGroup || cellType == MatrixCellType.Details),
					!this.designer.IsParentGrid, false);
			}
			/// <summary>
			/// Row counterpart of UpdateAddColumnStatus: it accepts static row group or details
			/// cells under the same parent-grid rule.
			/// </summary>
			private CommandState UpdateAddRowStatus(int command)
			{
				MatrixCellType cellType = this.designer.GetSelectedCellType();
				return new CommandState(!this.designer.IsParentGrid && (cellType == MatrixCellType.StaticRowGroup || cellType == MatrixCellType.Details),
					!this.designer.IsParentGrid, false);
			}
			/// <summary>
			/// Only dynamic row or column group cells qualify. The checked flag uses the same test
			/// OnSubtotalRow and OnSubtotalColumn use to choose between removing and adding: the
			/// subtotal exists and holds at least one report item.
			/// </summary>
			private CommandState UpdateOnSubtotalStatus(int command)
			{
				GridCell cellInfo;
				MatrixCellType cellType = this.designer.GetSelectedCellType(out cellInfo);
				if (cellType != MatrixCellType.DynamicRowGroup && cellType != MatrixCellType.DynamicColumnGroup)
				{
					return new CommandState(false, false, false);
				}

				// Row group cells resolve through GetDynamicRowsForCell and column group cells
				// through GetDynamicColumnsForCell.
				GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows groups;
				if (cellType == MatrixCellType.DynamicRowGroup)
				{
					groups = this.designer.GetDynamicRowsForCell(cellInfo);
				}
				else
				{
					groups = this.designer.GetDynamicColumnsForCell(cellInfo);
				}
				// A cell that maps to no group leaves the command with all three flags false.
				if (groups == null)
				{
					return new CommandState(false, false, false);
				}

				bool isChecked = (groups.Subtotal != null && groups.Subtotal.ReportItems.Count > 0);
				return new CommandState(!this.designer.IsParentGrid, !this.designer.IsParentGrid, isChecked);
			}
			/// <summary>
			/// Copy and cut need only a resolved grid cell; the returned cell type is ignored.
			/// </summary>
			private CommandState UpdateCopyCutStatus(int command)
			{
				GridCell cellInfo;
				this.designer.GetSelectedCellType(out cellInfo);

				bool enable = (cellInfo != null);
				return new CommandState(true, enable, false);
			}
			/// <summary>
			/// Delete is disabled only while the matrix itself is the primary selection.
			/// </summary>
			private CommandState UpdateDeleteStatus(int command)
			{
				bool enable = !(this.designer.SelectionService.PrimarySelection == this.matrix);
				return new CommandState(true, enable, false);
			}
			/// <summary>
			/// Paste needs a selected cell, a non-null DataObjectService, clipboard data in the
			/// report-item category, and exactly one serialized item. Zero or two items leave paste
			/// disabled.
			/// </summary>
			private CommandState UpdatePasteStatus(int command)
			{
				bool enable = false;
				GridCell selectedCellInfo;
				this.designer.GetSelectedCellType(out selectedCellInfo);
				if (selectedCellInfo != null)
				{
					if (this.DataObjectService != null && this.DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
					{
						SerializedReportItemCollection items = Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection)) as SerializedReportItemCollection;
						if (items != null && items.Count == 1)
						{
							enable = true;
						}
					}
				}

				return new CommandState(true, enable, false);
			}
			/// <summary>
			/// Builds subtotal content from the designer's default cell text box, with its value
			/// set from the string "Total".
			/// </summary>
			private GrapeCity.ActiveReports.PageReportModel.TextBox CreateGroupSubtotal()
			{
				GrapeCity.ActiveReports.PageReportModel.TextBox result = this.designer.CreateDefaultCellItem();
				result.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Total");

				return result;
			}
			/// <summary>
			/// Toggles the subtotal of the dynamic row group under the cell. An existing non-empty
			/// subtotal is destroyed; otherwise a "Total" text box is added. The height delta stays
			/// zero unless the shared subtotal row appears or disappears.
			/// </summary>
			private void OnSubtotalRow(GridCell cellInfo)
			{
				GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows groups = this.designer.GetDynamicRowsForCell(cellInfo);
				if (groups == null)
				{
					return;
				}

				Length delta = default(Length);
				ReportItem designatedItem = null;

				if (groups.Subtotal != null && groups.Subtotal.ReportItems.Count > 0)
				{
					// We remove Footer Row or when only Footer Row is exists
					if (cellInfo.FirstRow == designer._matrixRows.Length - 1)
					{
						// To make possible to remove such row we move selection to the other target
						GridCell targetCellInfo = (((IGridAdapter)this.designer).Cells as MatrixCells).GetCell(1, cellInfo.FirstColumn);
						if (targetCellInfo != null && targetCellInfo.Designer != null)
						{
							designatedItem = targetCellInfo.Designer.Component as ReportItem;
						}
					}
					// The first subtotal item and its components are destroyed through the
					// designer host before the item leaves the collection. A designated item on
					// the cell is destroyed separately and cleared so it is not left dangling.
					DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), groups.Subtotal.ReportItems[0], null, true);
					if (cellInfo.DesignatedItem != null)
					{
						designer.GetDesignerHost().DestroyComponent(cellInfo.DesignatedItem);
						cellInfo.DesignatedItem = null;
					}

					groups.Subtotal.ReportItems.RemoveAt(0);
					groups.Subtotal.Dispose();
					groups.Subtotal = null;
					// The subtotal row is shared by groups, so height shrinks only once no group
					// still has one. For example, with a data cell height of 0.25in the delta is
					// zero minus 0.25in, which is -0.25in.
					if (!this.designer.GetHasSubtotalRow())
					{
						delta = this.designer.DesignerCultureService.ZeroLength - this.designer.GetDataCellHeight();
					}
				}
				else
				{
					// Height grows by one data cell only if no subtotal row existed yet. An empty
					// Subtotal object left in place is reused rather than replaced.
					if (!this.designer.GetHasSubtotalRow())
					{
						delta = this.designer.GetDataCellHeight();
					}
					if (groups.Subtotal == null)
					{
						groups.Subtotal = new Subtotal();
					}
					groups.Subtotal.ReportItems.Add(CreateGroupSubtotal());
				}

				// Grid data must be rebuilt from the changed model before the UI reset and resize,
				// which work on the rebuilt rows.
				this.designer.InitializeGridData();
				// Reset receives whether a replacement selection follows. The footer item was
				// already destroyed, so the selection then moves to the row-1 item.
				this.designer.gridUI.Reset(designatedItem != null);
				if(designatedItem != null)
					this.designer.SelectionService.SetSelectedComponents(new object[] { designatedItem }, SelectionTypes.Replace);
				this.designer.gridUI.AdjustHeight(delta);
			}

			/// <summary>
			/// Column counterpart of OnSubtotalRow. It uses the column subtotal test, the data cell
			/// width and AdjustWidth, and takes its fallback selection from column 1 of the same
			/// row.
			/// </summary>
			private void OnSubtotalColumn(GridCell cellInfo)
			{
				GrapeCity.ActiveReports.PageReportModel.DynamicColumnsRows groups = this.designer.GetDynamicColumnsForCell(cellInfo);
				if (groups == null)
				{
					return;
				}

				Length delta = default(Length);
				ReportItem designatedItem = null;

				if (groups.Subtotal != null && groups.Subtotal.ReportItems.Count > 0)
				{
					// We remove Footer Column or when only Footer Colummn is exists
					if (cellInfo.FirstColumn == designer._matrixColumns.Length - 1)
					{
						// To make possible to remove such column we move selection to the other target
						GridCell targetCellInfo = (((IGridAdapter)this.designer).Cells as MatrixCells).GetCell(cellInfo.FirstRow, 1);
						if (targetCellInfo != null && targetCellInfo.Designer != null)
						{
							designatedItem = targetCellInfo.Designer.Component as ReportItem;
						}

					}
					DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), groups.Subtotal.ReportItems[0], null, true);
					if (cellInfo.DesignatedItem != null)
					{
						designer.GetDesignerHost().DestroyComponent(cellInfo.DesignatedItem);
						cellInfo.DesignatedItem = null;
					}

					groups.Subtotal.ReportItems.RemoveAt(0);
					groups.Subtotal.Dispose();
					groups.Subtotal = null;
					if (!this.designer.GetHasSubtotalColumn())
					{
						delta = this.designer.DesignerCultureService.ZeroLength - this.designer.GetDataCellWidth();
					}
				}
				else
				{
					if (!this.designer.GetHasSubtotalColumn())
					{
						delta = this.designer.GetDataCellWidth();
					}
					if (groups.Subtotal == null)
					{
						groups.Subtotal = new Subtotal();
					}
					groups.Subtotal.ReportItems.Add(CreateGroupSubtotal());
				}

				this.designer.InitializeGridData();
				this.designer.gridUI.Reset(designatedItem != null);
				if (designatedItem != null)
					this.designer.SelectionService.SetSelectedComponents(new object[] { designatedItem }, SelectionTypes.Replace);
				this.designer.gridUI.AdjustWidth(delta);
			}

			/// <summary>
			/// The delete is refused with an execution error when one or fewer row groupings
			/// remain, so the matrix keeps at least one. The selected cell's FirstColumn serves as
			/// the grouping index.
			/// </summary>
			private CommandStatus DeleteDynamicRowGroup(GridCell selectedCellInfo)
			{
				if (this.designer.ReportItem.RowGroupings.Count <= 1)
				{
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}
				int index = selectedCellInfo.FirstColumn;
				return this.DeleteDynamicRowGroup(index);
			}

			/// <summary>
			/// Removes row grouping index together with its items and subtotal, then selects a
			/// neighbouring item and shrinks the matrix. Its width becomes a negative horizontal
			/// delta before removal.
			/// </summary>
			private CommandStatus DeleteDynamicRowGroup(int index)
			{
				// Get horizontal difference before deletion
				Length delta = this.designer.DesignerCultureService.ZeroLength - this.designer.ReportItem.RowGroupings[index].Width;

				// Get vertical difference before deletion
				Length deltaY = this.designer.DesignerCultureService.ZeroLength;
				// The last row height is read before deletion because InitializeGridData rebuilds
				// the row heights. It is subtracted only if the deleted grouping held the last
				// remaining subtotal row.
				bool hasSubtotalRow = this.designer.GetHasSubtotalRow();

				Length subtotalH = this.designer.DesignerCultureService.ZeroLength;
				if (hasSubtotalRow)
				{
					subtotalH = this.designer._rowHeights[this.designer._rowHeights.Count - 1];
				}

				// The dynamic rows' first item is destroyed only when items exist. The subtotal is
				// then handed to DestroySubtotal before the grouping leaves the collection.
				if (this.designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems != null
					&& this.designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems.Count > 0)
				{
					DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), this.designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems[0], null, true);
				}
				this.DestroySubtotal(this.designer.ReportItem.RowGroupings[index].DynamicRows.Subtotal);
				this.designer.ReportItem.RowGroupings.RemoveAt(index);

				if (hasSubtotalRow)
				{
					if (!this.designer.GetHasSubtotalRow())
					{
						deltaY -= subtotalH;
					}
				}

				this.designer.InitializeGridData();
				this.designer.gridUI.Reset(true);

				// The index is clamped after removal. For example, deleting index 2 of 3 groupings
				// leaves 2, so index becomes 1.
				if (index >= this.designer.ReportItem.RowGroupings.Count)
				{
					index = this.designer.ReportItem.RowGroupings.Count - 1;
				}
				// The new selection prefers the first item of the grouping's first static row and
				// falls back to the first item of its dynamic rows.
				ReportItem designatedItem =
					this.designer.ReportItem.RowGroupings[index].StaticRows != null && this.designer.ReportItem.RowGroupings[index].StaticRows.Count > 0
					? this.designer.ReportItem.RowGroupings[index].StaticRows[0].ReportItems[0]
					: this.designer.ReportItem.RowGroupings[index].DynamicRows.ReportItems[0];

				this.designer.SelectionService.SetSelectedComponents(new object[] { designatedItem }, SelectionTypes.Replace);

				// Both deltas are applied in a single resize after the grid has been rebuilt and
				// the selection has moved.
				this.designer.gridUI.AdjustSize(delta, deltaY);

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Mirrors the row version, using the cell's FirstRow as the column grouping index. It
			/// returns NoError once the deletion runs, because DeleteDynamicColumnGroup(int)
			/// returns nothing.
			/// </summary>
			private CommandStatus DeleteDynamicColumnGroup(GridCell selectedCellInfo)
			{
				if (this.designer.ReportItem.ColumnGroupings.Count <= 1)
				{
					return CommandStatus.CreateExecutionError("Invalid delete operaiton");
				}
				int index = selectedCellInfo.FirstRow;
				this.DeleteDynamicColumnGroup(index);

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Column counterpart of DeleteDynamicRowGroup(int). The grouping's height gives the
			/// vertical delta, and the width of a vanishing subtotal column gives the horizontal
			/// delta.
			/// </summary>
			private void DeleteDynamicColumnGroup(int index)
			{
				// Get horizontal difference before deletion
				Length delta = this.designer.DesignerCultureService.ZeroLength;

				// Get vertical difference before deletion
				Length deltaY = this.designer.DesignerCultureService.ZeroLength - this.designer.ReportItem.ColumnGroupings[index].Height;
				// The last column width is captured before deletion, because the column widths are
				// rebuilt by InitializeGridData.
				bool hasSubtotalColumn = this.designer.GetHasSubtotalColumn();

				Length subtotalW = this.designer.DesignerCultureService.ZeroLength;
				if (hasSubtotalColumn)
				{
					subtotalW = this.designer._columnWidths[this.designer._columnWidths.Count - 1];
				}

				if (this.designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems != null
					&& this.designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems.Count > 0)
				{
					DesignerHelper.DestroyRecursively(designer.GetDesignerHost(), this.designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems[0], null, true);
				}
				this.DestroySubtotal(this.designer.ReportItem.ColumnGroupings[index].DynamicColumns.Subtotal);
				this.designer.ReportItem.ColumnGroupings.RemoveAt(index);
				if (hasSubtotalColumn)
				{
					if (!this.designer.GetHasSubtotalColumn())
					{
						delta -= subtotalW;
					}
				}

				this.designer.InitializeGridData();
				this.designer.gridUI.Reset(true);

				// The index is clamped to the last remaining column grouping before the selection
				// target is chosen, as in the row version.
				if (index >= this.designer.ReportItem.ColumnGroupings.Count)
				{
					index = this.designer.ReportItem.ColumnGroupings.Count - 1;
				}
				ReportItem designatedItem =
					this.designer.ReportItem.ColumnGroupings[index].StaticColumns != null && this.designer.ReportItem.ColumnGroupings[index].StaticColumns.Count > 0
					? this.designer.ReportItem.ColumnGroupings[index].StaticColumns[0].ReportItems[0]
					: this.designer.ReportItem.ColumnGroupings[index].DynamicColumns.ReportItems[0];

				this.designer.SelectionService.SetSelectedComponents(new object[] { designatedItem }, SelectionTypes.Replace);

				this.designer.gridUI.AdjustSize(delta, deltaY);
			}
			#endregion
		}
	}
}
