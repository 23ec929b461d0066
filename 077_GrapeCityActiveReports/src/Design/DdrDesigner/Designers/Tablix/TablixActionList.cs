/*
 * Supplies the smart-tag panel and the command handlers for a tablix in the report designer.
 * GetSortedActionItems builds the panel from the owning designer's shadow properties, then adds
 * its general actions and the inferred command items. Each UICommand handler builds a selection
 * context from the shared TxViewModel, checks the matching TablixOperations guard where it has
 * one, and runs the change through PerformTablixOperation. UpdateSelectedItemCommandStatus reports
 * enabled and highlighted state for the same command ids. Copy, cut, paste and delete move cell
 * items through the clipboard as a SerializedReportItemCollection, and they put a default text box
 * from the owning TablixDesigner in place of each item they remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ActionControls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using ISelectionService = System.ComponentModel.Design.ISelectionService;
using SelectionTypes = System.ComponentModel.Design.SelectionTypes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	internal partial class TablixDesigner
	{
		/// <summary>
		/// Works on one designer, its view model and its tablix. All three are captured once in the
		/// constructor, and every command below uses these cached references instead of reading
		/// them again from the designer.
		/// </summary>
		internal sealed class TablixActionList : FontCommandDesigner
		{
			private readonly TablixDesigner designer;
			private readonly TxViewModel viewModel;
			private readonly PageReportModel.Tablix tablix;
			/// <summary>
			/// Backing field for DataObjectService. It is filled on first use, not in the
			/// constructor.
			/// </summary>
			private IDataObjectNavigatorFactory dataObjectService;

			/// <summary>
			/// The fields are assigned before the check. The throw fires when the designer's
			/// ReportItem is not a Tablix, because that property casts with "as" and yields null
			/// for any other item.
			/// </summary>
			public TablixActionList(TablixDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				viewModel = designer.ViewModel;
				tablix = designer.ReportItem;
				if (tablix == null)
					throw new ArgumentException("tablixDesigner");
			}

			/// <summary>
			/// The two category entries come first, and the property entries follow. Each property
			/// entry is bound to the designer when its descriptor belongs to TablixDesigner, and to
			/// the tablix report item otherwise, so that editing it changes the right object.
			/// InferCommandItems runs last and receives this action list together with everything
			/// collected so far.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var list = new DesignerActionItemCollection();
				list.Add(new ActionCategoryItem("Appearance"));
				list.Add(new ActionCategoryItem("Data"));

				foreach (PropertyDescriptor propertyDescriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(PageReportModel.Tablix)))
						list.Add(new PropertyActionItem(propertyDescriptor, propertyDescriptor.ComponentType == typeof(TablixDesigner) ? designer : (IComponent)designer.ReportItem));
				}
				foreach (var item in designer.GetGeneralActionList(this))
					list.Add(item);
				InferCommandItems(this, list);
				return list;
			}

			/// <summary>
			/// Resolves the service on first access. A null result is not cached, because ?? tests
			/// the field again, so the lookup repeats on every access until the service is found.
			/// </summary>
			private IDataObjectNavigatorFactory DataObjectService => dataObjectService ?? (dataObjectService = GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory);

			#region Commands

			/// <summary>
			/// Merge runs without a guard here. Whether the command can be picked is left to
			/// UpdateSelectedItemCommandStatus, which for id 4097 requires at least two selected
			/// cells. Every handler sets selectedObjects to null and returns NoError, whether or
			/// not anything changed.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4097, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnMergeCells(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.Merge(viewModel.CreateContext()), false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Split also runs without a guard. Its status entry (4098) needs at least one selected
			/// cell and highlights when CanSplit holds.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4098, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnSplitCells(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.Split(viewModel.CreateContext()), false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Tries two placements in turn, each with its own CanAddColumn check. If both are
			/// allowed, both columns are added. The context is built once, so the second check and
			/// the second add use the same context object that the first add was given.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4113, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsInsertInsideGroupLeft(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideCrosswiseBefore), false);
				}
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideAdjacentBefore), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Mirror of the left-side handler, with the After variants of the crosswise and
			/// adjacent placements.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4114, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsInsertInsideGroupRight(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseAfter))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideCrosswiseAfter), false);
				}
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentAfter))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.InsideAdjacentAfter), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Same two-step pattern with the outside placements, so it can add up to two columns
			/// in one call.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4115, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsInsertOutsideGroupLeft(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideCrosswiseBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.OutsideCrosswiseBefore), false);
				}
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.OutsideAdjacentBefore), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Unlike the outside-left handler, this tries only the adjacent-after placement, so it
			/// adds at most one column.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4116, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsInsertOutsideGroupRight(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentAfter))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.OutsideAdjacentAfter), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Plain insert of one column before the selection, guarded by CanAddColumn with
			/// Before. When the guard fails, nothing happens and the result is still NoError.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4117, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsInsertLeft(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.Before))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.Before), false);
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4118, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsInsertRight(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddColumn(context, TablixAddOperation.After))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddColumn(context, TablixAddOperation.After), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Row counterpart of the inside-group column insert: "above" uses the Before
			/// placements. Up to two rows can be added, and both use the same context.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4099, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsInsertInsideGroupAbove(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideCrosswiseBefore), false);
				}
				if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideAdjacentBefore), false);
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4100, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsInsertInsideGroupBelow(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseAfter))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideCrosswiseAfter), false);
				}
				if (TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentAfter))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.InsideAdjacentAfter), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Tries both outside-before placements in turn, so it can add up to two rows.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4101, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsInsertOutsideGroupAbove(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddRow(context, TablixAddOperation.OutsideCrosswiseBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.OutsideCrosswiseBefore), false);
				}
				if (TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentBefore))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.OutsideAdjacentBefore), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Only the outside adjacent-after placement is tried, which matches
			/// OnColsInsertOutsideGroupRight.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4102, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsInsertOutsideGroupBelow(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentAfter))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.OutsideAdjacentAfter), false);
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4103, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsInsertAbove(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddRow(context, TablixAddOperation.Before))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.Before), false);
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4104, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsInsertBelow(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanAddRow(context, TablixAddOperation.After))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.AddRow(context, TablixAddOperation.After), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Removes the selected columns only when CanRemoveColumns allows it. Otherwise it is a
			/// silent no-op.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4119, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsDelete(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanRemoveColumns(context))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.RemoveColumns(context), false);
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4105, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsDelete(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanRemoveRows(context))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.RemoveRows(context), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Evens out the row heights when CanDistributeRows holds. The status entry 4112 is
			/// always enabled when something is selected and is highlighted only when this guard is
			/// true.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4112, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowsDistributeEvenly(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanDistributeRows(context))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.DistributeRowsEvenly(context), false);
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4120, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColsDistributeEvenly(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var context = viewModel.CreateContext();
				if (TablixOperations.CanDistributeColumns(context))
				{
					viewModel.PerformTablixOperation(() => TablixOperations.DistributeColumnsEvenly(context), false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The group handlers build the context inside the lambda, so it is created when
			/// PerformTablixOperation runs the operation rather than before the call. No Can check
			/// is made first.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4133, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColGroupAddParent(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.ParentGroup), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4134, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColGroupAddChild(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.ChildGroup), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4135, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColGroupAddLeft(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4136, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColGroupAddRight(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddColumnGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4121, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowGroupAddParent(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.ParentGroup), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4128, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowGroupAddChild(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.ChildGroup), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4129, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowGroupAddLeft(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupBefore), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4130, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowGroupAddRight(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddRowGroup(viewModel.CreateContext(), TablixAddOperation.AdjacentGroupAfter), false);
				return CommandStatus.NoError;
			}
			
			/// <summary>
			/// Shows an information message box and changes nothing in the tablix or the selection.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4137, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColGroupEdit(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var message = "Show a SmartPanel here...";
				var caption = "Edit Group";
				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Removes the column group found from the current context. Its status entry (4144)
			/// highlights only when CanRemoveColumnGroup holds.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4144, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnColGroupDelete(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.RemoveColumnGroup(viewModel.CreateContext()), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4131, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowGroupEdit(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var message = "Show a SmartPanel here...";
				var caption = "Edit Group";
				MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4132, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnRowGroupDelete(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.RemoveRowGroup(viewModel.CreateContext()), false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The four total handlers pass only Before or After to AddTotal with the current
			/// context. The column and row variants therefore make identical calls, and which axis
			/// receives the total depends on the context.
			/// </summary>
			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4147, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnTotalAddColumnBefore(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.Before), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4148, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnTotalAddColumnAfter(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.After), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4145, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnTotalAddRowBefore(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.Before), false);
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 4146, "UpdateSelectedItemCommandStatus")]
			public CommandStatus OnTotalAddRowAfter(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				viewModel.PerformTablixOperation(() => TablixOperations.AddTotal(viewModel.CreateContext(), TablixAddOperation.After), false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Computes the state in two passes keyed by the UICommand ids above. The first switch
			/// sets isEnabled, and the result is then cleared unless something is selected in the
			/// view model (cells, members, columns or rows). The second switch sets isHighLighted,
			/// which is finally ANDed with isEnabled. An id missing from a switch keeps false for
			/// that flag. Example: id 4097 with two selected cells gives enabled = 2 &gt; 1 = true.
			/// If CanMerge is false, the command shows enabled but not highlighted.
			/// </summary>
			private CommandState UpdateSelectedItemCommandStatus(int actionId)
			{
				var isEnabled = false;
				var isHighLighted = false;
				var context = viewModel.CreateContext();
				switch (actionId)
				{
					case 4112:
					case 4120:
						isEnabled = true;
						break;

					// Merging needs two or more cells, while splitting (4098 below) needs just
					// one.
					case 4097:
						isEnabled = context.SelectedCells.Count > 1;
						break;

					case 4098:
						isEnabled = context.SelectedCells.Count > 0;
						break;

					case 4113:
					case 4114:
					case 4115:
					case 4116:
						isEnabled = TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseBefore) ||
									TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentBefore);
						break;

					case 4117:
					case 4118:
						isEnabled = TablixOperations.CanAddColumn(context, TablixAddOperation.After);
						break;

					case 4119:
						isEnabled = true;
						break;

					case 4099:
					case 4100:
					case 4101:
					case 4102:
						isEnabled = !TablixOperations.CanAddRow(context, TablixAddOperation.After);
						break;

					case 4103:
					case 4104:
						isEnabled = TablixOperations.CanAddRow(context, TablixAddOperation.After);
						break;

					case 4105:
						isEnabled = true;
						break;

					case 4133:
					case 4134:
					case 4135:
					case 4136:
					case 4121:
					case 4128:
					case 4129:
					case 4130:
					case 4144:
					case 4132:
					case 4147:
					case 4148:
					case 4145:
					case 4146:
						isEnabled = true;
						break;
				}

				// With nothing selected, every command reports disabled, whatever the first switch
				// decided.
				isEnabled &= viewModel.SelectedCells.Cells.Count > 0 || viewModel.SelectedMembers.Count > 0 || viewModel.SelectedColumns.Count > 0 || viewModel.SelectedRows.Count > 0;

				// Highlighting tells whether the operation would succeed now. Most cases call the
				// same TablixOperations guard that the matching handler calls.
				switch (actionId)
				{
					case 4120:
						isHighLighted = TablixOperations.CanDistributeColumns(context);
						break;

					case 4112:
						isHighLighted = TablixOperations.CanDistributeRows(context);
						break;

					case 4097:
						isHighLighted = TablixOperations.CanMerge(context);
						break;

					case 4098:
						isHighLighted = TablixOperations.CanSplit(context);
						break;

					case 4113:
						isHighLighted = TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseBefore) ||
										TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentBefore);
						break;

					case 4114:
						isHighLighted = TablixOperations.CanAddColumn(context, TablixAddOperation.InsideCrosswiseAfter) ||
										TablixOperations.CanAddColumn(context, TablixAddOperation.InsideAdjacentAfter);
						break;

					case 4115:
						isHighLighted = TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideCrosswiseBefore) ||
										TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentBefore);
						break;

					case 4116:
						isHighLighted = TablixOperations.CanAddColumn(context, TablixAddOperation.OutsideAdjacentAfter);
						break;

					case 4117:
						isHighLighted = TablixOperations.CanAddColumn(context, TablixAddOperation.Before);
						break;

					case 4118:
						isHighLighted = TablixOperations.CanAddColumn(context, TablixAddOperation.After);
						break;

					case 4119:
						isHighLighted = TablixOperations.CanRemoveColumns(context);
						break;

					case 4099:
						isHighLighted = TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentBefore) ||
										TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseBefore);
						break;

					case 4100:
						isHighLighted = TablixOperations.CanAddRow(context, TablixAddOperation.InsideAdjacentAfter) ||
										TablixOperations.CanAddRow(context, TablixAddOperation.InsideCrosswiseAfter);
						break;

					case 4101:
						isHighLighted =	TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentBefore) ||										
										TablixOperations.CanAddRow(context, TablixAddOperation.OutsideCrosswiseBefore);
						break;

					case 4102:
						isHighLighted = TablixOperations.CanAddRow(context, TablixAddOperation.OutsideAdjacentAfter);
						break;

					case 4103:
						isHighLighted = TablixOperations.CanAddRow(context, TablixAddOperation.Before);
						break;

					case 4104:
						isHighLighted = TablixOperations.CanAddRow(context, TablixAddOperation.After);
						break;

					case 4105:
						isHighLighted = TablixOperations.CanRemoveRows(context);
						break;

					case 4133:
						isHighLighted = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.ParentGroup);
						break;

					case 4134:
						isHighLighted = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.ChildGroup);
						break;

					case 4135:
						isHighLighted = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.AdjacentGroupBefore);
						break;

					case 4136:
						isHighLighted = TablixOperations.CanAddColumnGroup(context, TablixAddOperation.AdjacentGroupAfter);
						break;

					case 4121:
						isHighLighted = TablixOperations.CanAddRowGroup(context, TablixAddOperation.ParentGroup);
						break;

					case 4128:
						isHighLighted = TablixOperations.CanAddRowGroup(context, TablixAddOperation.ChildGroup);
						break;

					case 4129:
						isHighLighted = TablixOperations.CanAddRowGroup(context, TablixAddOperation.AdjacentGroupBefore);
						break;

					case 4130:
						isHighLighted = TablixOperations.CanAddRowGroup(context, TablixAddOperation.AdjacentGroupAfter);
						break;

					// Edit-group commands highlight when the context has an active group on that
					// axis.
					case 4137:
						isHighLighted = context.ActiveColumnGroup != null;
						break;

					case 4144:
						isHighLighted = TablixOperations.CanRemoveColumnGroup(context);
						break;

					case 4131:
						isHighLighted = context.ActiveRowGroup != null;
						break;

					case 4132:
						isHighLighted = TablixOperations.CanRemoveRowGroup(context);
						break;

					case 4147:
					case 4148:
					case 4145:
					case 4146:
						isHighLighted = TablixOperations.CanAddTotal(context);
						break;
				}
				// A command is never highlighted while it is disabled.
				isHighLighted &= isEnabled;
				return new CommandState(isEnabled, isHighLighted, false);
			}

			#endregion

			#region Common ActionList commands

			/// <summary>
			/// Copy puts the selection on the clipboard and leaves the cells untouched.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			CommandStatus OnCopy(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				SerializeSelected(false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Cut serializes the selection and, inside one ComponentUpdate, replaces each cut item
			/// with a default text box. The view model is refreshed only when something was
			/// actually serialized. An empty selection returns without opening an update.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			CommandStatus OnCut(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var selection = designer.SelectionService.GetSelectedComponents();
				if (selection == null || selection.Count == 0)
					return CommandStatus.NoError;
				var serialized = false;
				using (new ComponentUpdate(designer.Component))
				{
					serialized = SerializeSelected(true);
				}
				if (serialized)
					designer.ViewModel.Update(false);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// The first CommandState argument is the constant true, so copy and cut always report
			/// enabled. They are highlighted only when the tablix itself is not the primary
			/// selection and at least one component is selected.
			/// </summary>
			CommandState UpdateCopyCutStatus(int actionId)
			{
				var isEnabled = false;
				if (designer.SelectionService.PrimarySelection != tablix)
				{
					var selection = designer.SelectionService.GetSelectedComponents();
					if (selection != null && selection.Count > 0)
						isEnabled = true;
				}
				return new CommandState(true, isEnabled, false);
			}

			/// <summary>
			/// The target cell is the one holding the first selected ReportItem. If deserialization
			/// yields no item, the update is rolled back. On success the view model is refreshed
			/// and the pasted item becomes the only selection.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			CommandStatus OnPaste(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				var selection = designer.SelectionService.GetSelectedComponents();
				if (selection == null || selection.Count == 0)
					return CommandStatus.NoError;
				ReportItem item;
				using (var update = new ComponentUpdate(designer.Component))
				{
					item = DeserializeClipboardToCell(selection.OfType<ReportItem>().FirstOrDefault());
					if (item == null)
						update.Rollback();
				}
				if (item != null)
				{
					designer.ViewModel.Update(false);
					designer.SelectionService.SetSelectedComponents(new object[] { item }, SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Paste is highlighted only when the tablix is not the primary selection and the
			/// clipboard holds a ReportItem-category object whose serialized collection has exactly
			/// one item. It always reports enabled.
			/// </summary>
			CommandState UpdatePasteStatus(int actionId)
			{
				var isEnabled = false;
				if (designer.SelectionService.PrimarySelection != tablix)
				{
					var selection = designer.SelectionService.GetSelectedComponents();
					if (selection != null)
					{

						if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem))
						{
							var serializedReportItemCollection = Clipboard.GetDataObject().GetData(typeof(SerializedReportItemCollection)) as SerializedReportItemCollection;
							if (serializedReportItemCollection != null && serializedReportItemCollection.Count == 1)
							{
								isEnabled = true;
							}
						}
					}
				}
				return new CommandState(true, isEnabled, false);
			}

			/// <summary>
			/// Each cell in the context selection gets a fresh default text box. When the context
			/// has no selected cells, the selection service's ReportItems are mapped to the cells
			/// that hold them, and components with no matching cell are skipped. All replacements
			/// and the view model refresh happen inside one ComponentUpdate.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			public CommandStatus OnDelete(ICollection actionsLists, out ICollection selectedObjects)
			{
				selectedObjects = null;
				using (new ComponentUpdate(designer.Component))
				{
					var context = viewModel.CreateContext();

					foreach (var cell in context.SelectedCells)
						designer.AssignReportItemToCell(designer.DefaultReportItem(), cell);

					var selectionService = designer.GetService(typeof(ISelectionService)) as ISelectionService;

					if (selectionService != null && context.SelectedCells.Count == 0)
					{
						foreach (var cell in selectionService.GetSelectedComponents().OfType<ReportItem>().Select(c =>
								 {
									 // A local copy of c, captured by the inner lambda that finds
									 // the cell holding that item.
									 var component = c;
									 return designer.ViewModel.Cells.FirstOrDefault(i => i.ReportItem == component);
								 }).Where(j => j != null))
						{
							designer.AssignReportItemToCell(designer.DefaultReportItem(), cell);
						}
					}

					designer.ViewModel.Update(false);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Delete always reports enabled and is highlighted unless the tablix itself is the
			/// primary selection.
			/// </summary>
			CommandState UpdateDeleteStatus(int actionId)
			{
				var isEnabled = designer.SelectionService.PrimarySelection != tablix;
				return new CommandState(true, isEnabled, false);
			}

			/// <summary>
			/// Collects the selected ReportItems and skips other component types. It records which
			/// entry is the primary selection. When resetTextBoxes is set, each item is replaced
			/// right after it has been added to the collection. It returns false, leaving the
			/// clipboard unchanged, when nothing is selected or no ReportItem was found.
			/// </summary>
			bool SerializeSelected(bool resetTextBoxes)
			{
				var selection = designer.SelectionService.GetSelectedComponents();
				if (selection == null || selection.Count == 0)
					return false;
				var serializedReportItemCollection = new SerializedReportItemCollection();
				foreach (var component in selection.OfType<ReportItem>())
				{
					var serializedReportItem = new SerializedReportItem(component, null);
					serializedReportItemCollection.Add(serializedReportItem);
					if (component == designer.SelectionService.PrimarySelection)
						serializedReportItemCollection.PrimarySelection = serializedReportItem;
					if (resetTextBoxes)
						designer.AssignReportItemToCell(designer.DefaultReportItem(), component);
				}
				if (serializedReportItemCollection.Count == 0)
					return false;
				Clipboard.SetDataObject(serializedReportItemCollection);
				return true;
			}

			/// <summary>
			/// Fills the cell that holds oldReportItem with the single report item from the
			/// clipboard. The clipboard must come from the data-object service with the ReportItem
			/// category, carry a SerializedReportItemCollection and hold exactly one entry, or the
			/// method returns null silently. A deserialized item that is a Line, a TableOfContents
			/// or a content placeholder, or whose assignment fails, triggers the rollback message.
			/// It then returns null, and OnPaste rolls back its update.
			/// </summary>
			ReportItem DeserializeClipboardToCell(ReportItem oldReportItem)
			{
				if (oldReportItem == null)
					return null;
				DataObjectNavigator dataObjectNavigator;
				SerializedReportItemCollection serializedReportItemCollection;
				if (DataObjectService != null && DataObjectService.CheckDataObjectCategory(Clipboard.GetDataObject(), DataObjectNavigator.Category.ReportItem) &&
					((dataObjectNavigator = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject())) != null && dataObjectNavigator.ObjectType == typeof(SerializedReportItemCollection)) &&
					((serializedReportItemCollection = dataObjectNavigator.SerializedData as SerializedReportItemCollection)!=null && serializedReportItemCollection.Count == 1))
				{	
					// Returns null when oldReportItem is not the item of any view-model cell, for
					// example when it is nested deeper than a cell.
					var cell = designer.ViewModel.Cells.FirstOrDefault(b => b.ReportItem == oldReportItem);
					if (cell == null)
						return null;
					var newReportItem = serializedReportItemCollection[0].DeserializeWithoutSiting(designer.Host);
					if (TablixDesigner.CanAccept(newReportItem.GetType()) && !newReportItem.IsContentPlaceHolder() && designer.AssignReportItemToCell(newReportItem, cell))
						return newReportItem;
					
					var uiService = (IUIService)designer.GetDesignerHost().GetService(typeof(IUIService));
					uiService.ShowMessage(CommonResources.TablixOperationRollbackMessage, CommonResources.TablixOperationCaption, MessageBoxButtons.OK);
				}
				return null;
			}
			#endregion
		}
	}
}
