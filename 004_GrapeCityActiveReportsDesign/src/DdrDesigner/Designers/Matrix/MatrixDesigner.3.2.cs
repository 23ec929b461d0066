/*
 * Supplies the smart-panel items and menu command handlers for a matrix report item's designer.
 * MatrixCells maps a report item back to the grid cell that holds it. MatrixActionList builds the
 * action list from shadow properties, general actions and inferred commands, and its
 * UICommand-tagged handlers act on the cell the designer reports as selected. Model edits are
 * wrapped in StartTransaction/EndTransaction or StartComponentUpdate/EndComponentUpdate, after
 * which the grid UI is reset and the selection moved. Group commands set SmartPanelTarget and
 * SelectedGroupIndex before showing the designer action UI, so the panel opens on the matching
 * page and group.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix
{
	[ToolboxItem(false)]
	public sealed partial class MatrixDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		/// <summary>
		/// Cell list held by the designer as its cells field; deletion handlers use its positions
		/// to choose what to select next.
		/// </summary>
		private sealed class MatrixCells : BehaviorListBase
		{
			/// <summary>
			/// Linear scan returning the first cell whose item is the given one by reference, or
			/// null when none matches.
			/// </summary>
			public GridCell GetCell(ReportItem item)
			{
				foreach (GridCell cell in this)
				{
					// A cell's designated item takes precedence over its designer's component; a
					// null cell gives a null component and so cannot match a non-null item.
					IComponent component = ((cell != null) ? cell.DesignatedItem : null) ?? cell?.Designer?.Component;
					// Casting both sides to object forces a reference comparison, so any
					// overloaded equality on the types is not used.
					if ((object)component == (object)item)
					{
						return cell;
					}
				}
				return null;
			}
		}

		internal sealed partial class MatrixActionList : ComponentActionListBase2
		{
			/// <summary>
			/// Resolved lazily and cached in the dataObjectService field; a failed lookup leaves
			/// the field null, so the next access asks the service provider again.
			/// </summary>
			private DataObjectRegistry DataObjectService
			{
				get
				{
					return dataObjectService ?? (dataObjectService = (base.GetService(typeof(DataObjectRegistry)) as DataObjectRegistry));
				}
			}

			/// <summary>
			/// Throws ArgumentException when the designer's report item is not a Matrix, so every
			/// handler below can rely on matrix being non-null.
			/// </summary>
			public MatrixActionList(MatrixDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				matrix = (designer.ReportItem as PageReportModel.Matrix);
				if (matrix == null)
				{
					throw new ArgumentException("designer");
				}
			}

			/// <summary>
			/// Builds the list in order: the Appearance and Data headers, property items for shadow
			/// properties that pass IsDesignerProperty for Matrix, the designer's general actions,
			/// then command items inferred from this list's own members.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection designerActionItemCollection = new DesignerActionItemCollection();
				designerActionItemCollection.Add(new DesignerActionHeaderItem("Appearance"));
				designerActionItemCollection.Add(new DesignerActionHeaderItem("Data"));
				foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(pd, typeof(PageReportModel.Matrix)))
					{
						continue;
					}
					IComponent component;
					// Properties declared on MatrixDesigner are bound to the designer and all
					// others to the report item, so each property item reads and writes the object
					// that defines it.
					if (pd.ComponentType == typeof(MatrixDesigner))
					{
						component = designer;
					}
					else
					{
						component = designer.ReportItem;
					}
					designerActionItemCollection.Add(new DesignerActionPropertyItem(pd, component));
				}
				foreach (DesignerActionItem generalAction in designer.GetGeneralActionList(this))
				{
					designerActionItemCollection.Add(generalAction);
				}
				InferCommandItems(this, designerActionItemCollection);
				return designerActionItemCollection;
			}

			/// <summary>
			/// Tries DeleteDataCell first; only when that returns false is ReinializeCell tried,
			/// and only when reinitialising reports true are the grid reset and the selection
			/// moved.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteStatus")]
			private CommandStatus OnDelete(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				MatrixCellType selectedCellType = designer.GetSelectedCellType(out cell);
				if (cell == null)
				{
					return CommandStatus.NoError;
				}
				// The index is read before the edit, because the edit may remove the cell from the
				// list and IndexOf would then fail.
				int num = designer.cells.IndexOf(cell);
				designer.StartTransaction();
				bool flag = false;
				try
				{
					if (!DeleteDataCell(selectedCellType, cell) && ReinializeCell(cell))
					{
						flag = true;
					}
				}
				finally
				{
					// Runs in finally so the transaction is closed even when deletion throws.
					designer.EndTransaction();
				}
				if (flag)
				{
					designer.gridUI.Reset(adjustToContent: true);
					IComponent component;
					// With no cells left the matrix itself is selected.
					if (designer.cells.Count == 0)
					{
						component = designer.ReportItem;
					}
					else
					{
						// Clamps to the last cell: with 5 cells and index 4 removed, Count becomes
						// 4, so num 4 is out of range and becomes 3; an index of -1 from a cell
						// not in the list also selects the last cell.
						if (num < 0 || num >= designer.cells.Count)
						{
							num = designer.cells.Count - 1;
						}
						component = designer.cells[num].Designer.Component;
					}
					designer.SelectionService.SetSelectedComponents(new object[]
					{
						component
					}, System.ComponentModel.Design.SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 15, "UpdateCopyCutStatus")]
			private CommandStatus OnCopy(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				designer.GetSelectedCellType(out cell);
				if (cell == null)
				{
					return CommandStatus.NoError;
				}
				SerializeCell(cell);
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 16, "UpdateCopyCutStatus")]
			private CommandStatus OnCut(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				MatrixCellType selectedCellType = designer.GetSelectedCellType(out cell);
				if (cell == null)
				{
					return CommandStatus.NoError;
				}
				designer.cells.IndexOf(cell);
				designer.StartTransaction();
				bool flag = false;
				try
				{
					if (SerializeCell(cell) && !DeleteDataCell(selectedCellType, cell))
					{
						flag = ReinializeCell(cell);
					}
				}
				finally
				{
					designer.EndTransaction();
				}
				if (flag)
				{
					designer.gridUI.Reset(adjustToContent: true);
					// Selects the cell's designer component, falling back to the matrix when the
					// cell has no designer.
					designer.SelectionService.SetSelectedComponents(new object[]
					{
						(cell.Designer == null) ? designer.ReportItem : cell.Designer.Component
					}, System.ComponentModel.Design.SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 26, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				designer.GetSelectedCellType(out cell);
				if (cell == null)
				{
					return CommandStatus.NoError;
				}
				designer.StartTransaction();
				ReportItem reportItem = null;
				try
				{
					reportItem = DeserializeClipboard(cell);
				}
				finally
				{
					designer.EndTransaction(reportItem != null);
				}
				if (reportItem != null)
				{
					designer.gridUI.Reset(adjustToContent: true);
					designer.SelectionService.SetSelectedComponents(new object[]
					{
						reportItem
					}, System.ComponentModel.Design.SelectionTypes.Replace);
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 299, "UpdateOnEditStatus")]
			private CommandStatus OnAddColumnGroup(ICollection input, out ICollection output)
			{
				bool flag = input == null || input.Count == 0;
				if (flag)
				{
					designer.StartComponentUpdate();
				}
				try
				{
					output = null;
					// The new group is appended: with 2 column groupings it goes to index 2, and
					// SelectedGroupIndex becomes 2.
					int num = designer.ReportItem.ColumnGroupings.Count;
					designer.InsertColumnGroup(num, !flag);
					if (flag)
					{
						// The target page must be set before ShowUI and is reset to HomePage
						// afterwards, so later panel openings start on the home page.
						designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.ColumnGrouping;
						designer.SelectedGroupIndex = num;
						DesignerActionUIService designerActionUIService = null;
						if (Component != null && Component.Site != null)
						{
							designerActionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
						}
						if (designerActionUIService != null)
						{
							designerActionUIService.ShowUI(Component);
						}
						designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.HomePage;
					}
				}
				finally
				{
					if (flag)
					{
						designer.EndComponentUpdate();
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 300, "UpdateOnEditStatus")]
			private CommandStatus OnAddRowGroup(ICollection input, out ICollection output)
			{
				bool flag = input == null || input.Count == 0;
				if (flag)
				{
					designer.StartComponentUpdate();
				}
				try
				{
					output = null;
					int num = designer.ReportItem.RowGroupings.Count;
					designer.InsertRowGroup(num, !flag);
					if (flag)
					{
						designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.RowGrouping;
						designer.SelectedGroupIndex = num;
						DesignerActionUIService designerActionUIService = null;
						if (Component != null && Component.Site != null)
						{
							designerActionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
						}
						if (designerActionUIService != null)
						{
							designerActionUIService.ShowUI(Component);
						}
						designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.HomePage;
					}
				}
				finally
				{
					if (flag)
					{
						designer.EndComponentUpdate();
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 302, "UpdateInsertRowGroupStatus")]
			internal CommandStatus OnInsertRowGroup(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				MatrixCellType selectedCellType = designer.GetSelectedCellType(out cell);
				switch (selectedCellType)
				{
				default:
					return CommandStatus.CreateExecutionError("Unknown error");
				case MatrixCellType.StaticRowGroup:
				case MatrixCellType.DynamicRowGroup:
				{
					int firstColumn = cell.FirstColumn;
					designer.InsertRowGroup(firstColumn);
					// Unlike the add handlers, SmartPanelTarget is left on RowGrouping after
					// ShowUI.
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.RowGrouping;
					designer.SelectedGroupIndex = firstColumn;
					DesignerActionUIService designerActionUIService = null;
					if (Component != null && Component.Site != null)
					{
						designerActionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
					}
					if (designerActionUIService != null)
					{
						designerActionUIService.ShowUI(Component);
					}
					return CommandStatus.NoError;
				}
				}
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 301, "UpdateInsertColumnGroupStatus")]
			internal CommandStatus OnInsertColumnGroup(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				MatrixCellType selectedCellType = designer.GetSelectedCellType(out cell);
				switch (selectedCellType)
				{
				default:
					return CommandStatus.CreateExecutionError("Unknown error");
				case MatrixCellType.StaticColumnGroup:
				case MatrixCellType.DynamicColumnGroup:
				{
					int firstRow = cell.FirstRow;
					designer.InsertColumnGroup(firstRow);
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.ColumnGrouping;
					designer.SelectedGroupIndex = firstRow;
					DesignerActionUIService designerActionUIService = null;
					if (Component != null && Component.Site != null)
					{
						designerActionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
					}
					if (designerActionUIService != null)
					{
						designerActionUIService.ShowUI(Component);
					}
					return CommandStatus.NoError;
				}
				}
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 303, "UpdateOnSubtotalStatus")]
			private CommandStatus OnSubtotal(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				MatrixCellType selectedCellType = designer.GetSelectedCellType(out cell);
				if ((selectedCellType != MatrixCellType.DynamicRowGroup && selectedCellType != MatrixCellType.DynamicColumnGroup) || cell == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				designer.StartTransaction();
				try
				{
					if (selectedCellType == MatrixCellType.DynamicRowGroup)
					{
						OnSubtotalRow(cell);
					}
					else
					{
						OnSubtotalColumn(cell);
					}
				}
				finally
				{
					designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 291, "UpdateOnEditStatus")]
			private CommandStatus OnEditGroup(ICollection input, out ICollection output)
			{
				output = null;
				GridCell cell;
				MatrixCellType selectedCellType = designer.GetSelectedCellType(out cell);
				if ((selectedCellType != MatrixCellType.DynamicRowGroup && selectedCellType != MatrixCellType.DynamicColumnGroup) || cell == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				if (selectedCellType == MatrixCellType.DynamicColumnGroup)
				{
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.ColumnGrouping;
					designer.SelectedGroupIndex = cell.FirstRow;
					DesignerActionUIService designerActionUIService = null;
					if (Component != null && Component.Site != null)
					{
						designerActionUIService = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
					}
					if (designerActionUIService != null)
					{
						designerActionUIService.ShowUI(Component);
					}
					return CommandStatus.NoError;
				}
				if (selectedCellType == MatrixCellType.DynamicRowGroup)
				{
					_ = designer.GetDynamicRowsForCell(cell).Grouping.Name;
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.RowGrouping;
					designer.SelectedGroupIndex = cell.FirstColumn;
					DesignerActionUIService designerActionUIService2 = null;
					if (Component != null && Component.Site != null)
					{
						designerActionUIService2 = (Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService);
					}
					if (designerActionUIService2 != null)
					{
						designerActionUIService2.ShowUI(Component);
					}
					return CommandStatus.NoError;
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 305, "UpdateAddColumnStatus")]
			private CommandStatus OnAddColumn(ICollection input, out ICollection output)
			{
				output = null;
				if (designer.GetDesignerHost() == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				designer.InsertStaticColumn(-1, ExpressionInfo.FromString(string.Empty), -1, ExpressionInfo.FromString(string.Empty), string.Empty);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 304, "UpdateAddRowStatus")]
			private CommandStatus OnAddRow(ICollection input, out ICollection output)
			{
				output = null;
				designer.InsertStaticRow(-1, ExpressionInfo.FromString(string.Empty), -1, ExpressionInfo.FromString(string.Empty), string.Empty);
				return CommandStatus.NoError;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463)]
			private CommandStatus OnPropSheetOrProperties(ICollection input, out ICollection output)
			{
				System.ComponentModel.Design.CommandID commandID = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
				output = null;
				if (designer == null || designer.ReportItem == null)
				{
					return CommandStatus.NoError;
				}
				if (commandID.ID == 397)
				{
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.HomePage;
				}
				if (commandID.ID == 61463)
				{
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.Filters;
				}
				// The page choice only takes effect through ShowUI, after which the target is
				// reset to HomePage.
				if (Component != null && Component.Site != null)
				{
					(Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService).ShowUI(Component);
					designer.SmartPanelTarget = MatrixDesigner.SmartPanelPage.HomePage;
				}
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61459)]
			private CommandStatus OnUpdateGrid(ICollection input, out ICollection output)
			{
				output = null;
				designer.InitializeGridAdapter();
				designer.gridUI.Reset(adjustToContent: false);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61461, "UpdateOnEditStatus")]
			internal CommandStatus OnDeleteDynamicRowGroup(ICollection input, out ICollection output)
			{
				bool flag = input != null && input.Count > 0;
				output = null;
				if (!flag)
				{
					designer.StartTransaction();
				}
				if (!(input is int[] array))
				{
					return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
				}
				int num = array[0];
				// If the deleted group was the selected one, selection falls back to group 0
				// before deletion.
				if (num == designer.SelectedGroupIndex)
				{
					designer.SelectedGroupIndex = 0;
				}
				try
				{
					DeleteDynamicRowGroup(num);
					int numberOfRows = designer.GetNumberOfRows();
					// Keeps the selection in range: with 3 rows left and SelectedGroupIndex 3, it
					// becomes 2.
					if (designer.SelectedGroupIndex >= numberOfRows)
					{
						designer.SelectedGroupIndex = numberOfRows - 1;
					}
					return CommandStatus.NoError;
				}
				finally
				{
					if (!flag)
					{
						designer.EndTransaction();
					}
				}
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61460, "UpdateOnEditStatus")]
			internal CommandStatus OnDeleteDynamicColumnGroup(ICollection input, out ICollection output)
			{
				bool flag = input != null && input.Count > 0;
				output = null;
				if (!flag)
				{
					designer.StartTransaction();
				}
				if (!(input is int[] array))
				{
					return CommandStatus.CreateExecutionError("Invalid parameters. Parameters must contain a group index to delete");
				}
				int num = array[0];
				if (num == designer.SelectedGroupIndex)
				{
					designer.SelectedGroupIndex = 0;
				}
				try
				{
					DeleteDynamicColumnGroup(num);
					int numberOfColumns = designer.GetNumberOfColumns();
					if (designer.SelectedGroupIndex >= numberOfColumns)
					{
						designer.SelectedGroupIndex = numberOfColumns - 1;
					}
					return CommandStatus.NoError;
				}
				finally
				{
					if (!flag)
					{
						designer.EndTransaction();
					}
				}
			}

			/// <summary>
			/// The first two flags are false when the matrix sits in a parent grid; enabled is
			/// always true.
			/// </summary>
			private CommandState UpdateOnEditStatus(int menuID)
			{
				return new CommandState(!designer.IsParentGrid, !designer.IsParentGrid, enabled: true);
			}

			/// <summary>
			/// The first flag also requires a static or dynamic row-group cell to be selected; the
			/// third argument is always false.
			/// </summary>
			private CommandState UpdateInsertRowGroupStatus(int menuID)
			{
				MatrixCellType selectedCellType = designer.GetSelectedCellType();
				return new CommandState(!designer.IsParentGrid && (selectedCellType == MatrixCellType.DynamicRowGroup || selectedCellType == MatrixCellType.StaticRowGroup), !designer.IsParentGrid, false);
			}

			/// <summary>
			/// Same rule as UpdateInsertRowGroupStatus but for static or dynamic column-group
			/// cells.
			/// </summary>
			private CommandState UpdateInsertColumnGroupStatus(int menuID)
			{
				MatrixCellType selectedCellType = designer.GetSelectedCellType();
				return new CommandState(!designer.IsParentGrid && (selectedCellType == MatrixCellType.DynamicColumnGroup || selectedCellType == MatrixCellType.StaticColumnGroup), !designer.IsParentGrid, false);
			}
		}
	}
}
