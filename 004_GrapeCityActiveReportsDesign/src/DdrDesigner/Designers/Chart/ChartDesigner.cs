/*
 * Connects a report chart model item to the design surface, exposing its properties, data series
 * and groupings to the designer. It registers shadow properties, creates a design-time rendering
 * control only when first needed, and keeps cached design wrappers for chart data, series
 * groupings and category groupings. A nested action list receives menu and interaction commands.
 * Most commands first set a target smart-panel page and then ask the designer action UI service to
 * show the panel, which calls CreateWizard to build the page for that target. Series and grouping
 * edits run inside designer transactions, and component-change notifications then drop the stale
 * wrappers and reset or invalidate the design-time chart. A static table maps each chart type and
 * subtype pair to a command ID, and lookups run in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Drawing.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Commands;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Advertising;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ContextMenu;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Resources.Data;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using EditorBrowsableAttribute = System.ComponentModel.EditorBrowsableAttribute;
using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;
using ToolboxItemAttribute = System.ComponentModel.ToolboxItemAttribute;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.Win.Internal.DesignerActionHeaderItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using CommandState = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.CommandState;
using GrapeCity.ActiveReports.Core.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Provides a user interface to design a <see cref="PageReportModel.Chart"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class ChartDesigner : ReportItemDesigner, IWizardProvider
	{
		#region Enum etc

		/// <summary>
		/// Page that CreateWizard builds when the smart panel opens. HomePage also serves as the
		/// "no chart part" result of GetSmartPanelFromPartType, and IsPartSelected depends on that.
		/// </summary>
		internal enum SmartPanelPage
		{
			HomePage,
			SeriesGrouping,
			CategoryGrouping,
			DataValues,
			Filters,
			CustomPaletteColors,
			AxisXLine,
			AxisXLabel,
			AxisXTitle,
			AxisYLine,
			AxisYLabel,
			AxisYTitle,
			PlotArea,
			Title,
			Legend,
			Data,
			Appearance,
			ReferenceLine
		}

		/// <summary>
		/// One row of the static type map, pairing a chart type and subtype with the command ID
		/// that selects it. Both lookup directions scan the rows in order and stop at the first
		/// match.
		/// </summary>
		private struct ChartTypeCommand
		{
			public readonly ChartType Type;
			public readonly ChartSubtype SubType;
			public readonly int ID;

			public ChartTypeCommand(ChartType type, ChartSubtype subType, int id)
			{
				Type = type;
				SubType = subType;
				ID = id;
			}
		}

		/// <summary>
		/// Scope guard for lazy wrapper construction. Creating it raises
		/// initializingPropertiesLevel and disposing it lowers it, so the lazy getters return null
		/// while any wrapper is being built. The level is a counter, not a flag, so nested scopes
		/// work: after two nested begins the level is 2, and it stays above zero until both scopes
		/// are disposed.
		/// </summary>
		private sealed class InitializingPropertiesTransaction : IDisposable
		{
			private readonly ChartDesigner chartDesigner;

			public InitializingPropertiesTransaction(ChartDesigner chartDesigner)
			{
				this.chartDesigner = chartDesigner;
				// A null designer makes both the constructor and Dispose do nothing, so the guard
				// can be used without a live designer.
				if (this.chartDesigner != null)
				{
					chartDesigner.initializingPropertiesLevel++;
				}
			}

			void IDisposable.Dispose()
			{
				if (chartDesigner != null)
				{
					chartDesigner.initializingPropertiesLevel--;
				}
			}
		}

		/// <summary>
		/// Command surface for the chart. Each UICommand attribute binds a handler to a command
		/// group and ID and names a status method. Status methods receive that ID as their cookie,
		/// and handlers read it back through PeekExecutionContext when one handler serves several
		/// IDs.
		/// </summary>
		private sealed class ChartActionList : DesignerActionList
		{
			private readonly PageReportModel.Chart chart;
			private readonly ChartDesigner designer;

			public ChartActionList(ChartDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				chart = designer.ReportItem;
				// Every handler below reaches the model through designer.ReportItem, so a designer
				// whose component is not a Chart is rejected here rather than failing later.
				if (chart == null)
				{
					throw new ArgumentException("designer");
				}
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				// Items are added in this order: the two headers, the shadow properties that count
				// as designer properties for Chart, the designer's general actions, and finally
				// the command items inferred from this class's attributes.
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				items.Add(new DesignerActionHeaderItem("Appearance"));
				items.Add(new DesignerActionHeaderItem("Data"));
				foreach (PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(PageReportModel.Chart)))
					{
						IComponent target;
						// Shadow properties declared on ChartDesigner itself, such as Palette and
						// DisplayTypeSelector, must target the designer. All other shadow
						// properties target the chart model item.
						if (descriptor.ComponentType == typeof(ChartDesigner))
						{
							target = designer;
						}
						else
						{
							target = designer.ReportItem;
						}
						items.Add(new ShadowPropertyActionItem(descriptor, target));
					}
				}
				foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}
				InferCommandItems(this, items);
				return items;
			}

			#region UICommand handlers and status

			#region Data Manipulation

			/// <summary>
			/// Adds a new data item to the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 306, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnAddData(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// -1 is outside the valid range, so AddStaticSeries clamps it and appends the new
				// series after the last existing static series.
				designer.AddStaticSeries(-1);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Adds a new series item to the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 307, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnAddSeries(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				designer.AddDynamicSeries(-1);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Adds a new category item to the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 308, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnAddCategory(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				designer.AddCategory(-1);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Inserts a new data item to the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 309, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnInsertData(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Insert places the new series at the selected series' position in ChartData. For
				// example, with the selected series at index 2, the new one goes to index 2 and
				// the selected one moves to 3. A selection missing from ChartData gives -1 and an
				// execution error.
				DesignChartSeries item = designer.chartUI.SelectedItem as DesignChartSeries;
				if (item != null)
				{
					int index = designer.ChartData.IndexOf(item);
					if (index >= 0)
					{
						designer.AddStaticSeries(index);
						return CommandStatus.NoError;
					}
				}
				return CommandStatus.CreateExecutionError("Invalid insert position");
			}

			/// <summary>
			/// Inserts a new series item to the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 310, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnInsertSeries(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				DesignDynamicCategoriesSeries item = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
				if (item != null)
				{
					// The position is the selected grouping's index among all series groupings, so
					// the new dynamic series grouping is inserted in front of the selected one.
					int index = designer.GetSeriesGroupingIndex(item);
					if (index >= 0)
					{
						designer.AddDynamicSeries(index);
						return CommandStatus.NoError;
					}
				}
				return CommandStatus.CreateExecutionError("Invalid insert position");
			}

			/// <summary>
			/// Inserts a new category item to the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 311, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnInsertCategory(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				DesignDynamicCategoriesSeries item = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
				if (item != null)
				{
					// The index counts every category grouping, so the new category grouping lands
					// directly before the selected one.
					int index = designer.GetCategoryGroupingIndex(item);
					if (index >= 0)
					{
						designer.AddCategory(index);
						return CommandStatus.NoError;
					}
				}
				return CommandStatus.CreateExecutionError("Invalid insert position");
			}

			/// <summary>
			/// Deletes the selected item from the chart.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteCommandStatus")]
			private CommandStatus OnDelete(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Delete checks the selection in a fixed order: a data series first, then a
				// dynamic series grouping, then a dynamic category grouping. A selection that
				// matches none of them returns NoError and changes nothing.
				DesignChartSeries item = designer.chartUI.SelectedItem as DesignChartSeries;
				if (item != null)
				{
					int index = designer.ChartData.IndexOf(item);
					if (index < 0 || false == designer.DeleteChartSeries(index))
					{
						return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
					}
					return CommandStatus.NoError;
				}
				DesignDynamicCategoriesSeries seriesDynamic = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
				// Series and category groupings both appear as DesignDynamicCategoriesSeries, and
				// only the Name string distinguishes them. The same two names are tested in
				// UpdateSelectedItemCommandStatus.
				if (seriesDynamic != null && seriesDynamic.Name == "DynamicSeries")
				{
					int index = designer.GetSeriesGroupingIndex(seriesDynamic);
					if (index < 0 || false == designer.DeleteSeries(index))
					{
						return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
					}
					return CommandStatus.NoError;
				}
				else if (seriesDynamic != null && seriesDynamic.Name == "DynamicCategories")
				{
					int index = designer.GetCategoryGroupingIndex(seriesDynamic);
					if (index < 0 || false == designer.DeleteCategory(index))
					{
						return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
					}
					return CommandStatus.NoError;
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes the data item at specified position in the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 315, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnDeleteData(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// A caller can pass the index as an int array with exactly one element. Otherwise
				// the selected series supplies the index. If neither yields one, the index stays
				// -1 and the command returns an execution error without calling DeleteChartSeries.
				int index = -1;
				int[] p = paramsIn as int[];
				if (p != null && p.Length == 1)
				{
					index = p[0];
				}
				else
				{
					DesignChartSeries item = designer.chartUI.SelectedItem as DesignChartSeries;
					if (item != null)
					{
						index = designer.ChartData.IndexOf(item);
					}
				}
				if (index < 0 || false == designer.DeleteChartSeries(index))
				{
					return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes the series item at specified position in the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 316, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnDeleteSeries(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Same index resolution as OnDeleteData, except the fallback looks up the selected
				// item among the series groupings.
				int index = -1;
				int[] p = paramsIn as int[];
				if (p != null && p.Length == 1)
				{
					index = p[0];
				}
				else
				{
					DesignDynamicCategoriesSeries item = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
					if (item != null)
					{
						index = designer.GetSeriesGroupingIndex(item);
					}
				}
				if (index < 0 || false == designer.DeleteSeries(index))
				{
					return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Deletes the category item at specified position in the chart.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 317, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnDeleteCategory(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Same index resolution again, this time against the category groupings. An
				// explicit index outside 0..Count-1 makes DeleteCategory return false.
				int index = -1;
				int[] p = paramsIn as int[];
				if (p != null && p.Length == 1)
				{
					index = p[0];
				}
				else
				{
					DesignDynamicCategoriesSeries item = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
					if (item != null)
					{
						index = designer.GetCategoryGroupingIndex(item);
					}
				}
				if (index < 0 || false == designer.DeleteCategory(index))
				{
					return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
				}
				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 312, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnEditData(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// The target must be set before ShowUI, because showing the panel calls
				// CreateWizard, which reads SmartPanelTarget to choose the values page.
				designer.SmartPanelTarget = SmartPanelPage.DataValues;

				DesignerActionUIService actionUIService = null;
				if (Component != null && Component.Site != null)
				{
					actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				if (designer.chartUI != null)
				{
					// The data adorner around the chart is removed before the panel opens.
					designer.chartUI.RemoveDataAdorner();
				}
				actionUIService.ShowUI(Component);
				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 313, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnEditSeries(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Setting SeriesGrouping makes CreateWizard build the series grouping page when
				// ShowUI runs below.
				designer.SmartPanelTarget = SmartPanelPage.SeriesGrouping;

				DesignerActionUIService actionUIService = null;
				if (Component != null && Component.Site != null)
				{
					actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				actionUIService.ShowUI(Component);

				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 314, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnEditCategory(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// Setting CategoryGrouping makes CreateWizard build the category grouping page
				// when ShowUI runs below.
				designer.SmartPanelTarget = SmartPanelPage.CategoryGrouping;

				DesignerActionUIService actionUIService = null;
				if (Component != null && Component.Site != null)
				{
					actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				actionUIService.ShowUI(Component);
				return CommandStatus.NoError;
			}

			#endregion

			#region Type Manipulation

			/// <summary>
			/// Changes the chart type, properly identifying it from the command issued.
			/// </summary>
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 318, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 319, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 320, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 321, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 322, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 323, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 324, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 325, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 326, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 327, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 328, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 329, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 330, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 331, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 332, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 333, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 334, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 335, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 336, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 337, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 338, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 339, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 340, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 341, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 342, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 343, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 345, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 346, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 347, "UpdateTypeStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 365, "UpdateTypeStatus")]
			private CommandStatus OnChartType(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				// The command ID is not passed in paramsIn. It is read from the execution context,
				// which lets this one handler serve every type command listed above. Each ID bound
				// here has a row in typeCommandMap, and ChangeChartType uses that row to get the
				// type and subtype.
				CommandID forCommand = PeekExecutionContext() as CommandID;
				if (forCommand == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				designer.ChangeChartType(forCommand);

				return CommandStatus.NoError;
			}

			#endregion

			#region Smart Panel Management

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 512, "UpdateOpenChartSmartPanel")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 513, "UpdateOpenChartSmartPanel")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 514, "UpdateOpenChartSmartPanel")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 529, "UpdateOpenChartSmartPanel")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 530, "UpdateOpenChartSmartPanel")]
			private CommandStatus OnOpenChartSmartPanel(ICollection paramsIn, out ICollection paramsOut)
			{
				CommandID forCommand = PeekExecutionContext() as CommandID;
				paramsOut = null;
				// The IDs are tested one after another and at most one can match. Any other ID
				// leaves the previously set target unchanged before the panel opens.
				if (forCommand.ID == 512)
				{
					designer.SmartPanelTarget = SmartPanelPage.Appearance;
				}
				if (forCommand.ID == 513)
				{
					designer.SmartPanelTarget = SmartPanelPage.Data;
				}
				if (forCommand.ID == 514)
				{
					designer.SmartPanelTarget = SmartPanelPage.Legend;
				}
				if (forCommand.ID == 529)
				{
					designer.SmartPanelTarget = SmartPanelPage.AxisXLabel;
				}
				if (forCommand.ID == 530)
				{
					designer.SmartPanelTarget = SmartPanelPage.AxisYLabel;
				}

				if (Component != null && Component.Site != null)
				{
					var actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					actionUIService.ShowUI(Component);
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Shows the property sheet for the selected chart part.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdatePropertiesStatus")]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61463)]
			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61477)]
			private CommandStatus OnPropSheetOrProperties(ICollection paramsIn, out ICollection paramsOut)
			{
				CommandID forCommand = PeekExecutionContext() as CommandID;
				paramsOut = null;
				// 397 opens the page for whichever chart part the interaction UI has active, or
				// HomePage when none is active.
				if (forCommand.ID == 397)
				{
					// Open Smart Panel for the selected chart part
					designer.SmartPanelTarget = GetSmartPanelFromPartType(designer.chartUI.ActivePartType);
				}
				else if (forCommand.ID == 61463)
				{
					// Open the filters page
					designer.SmartPanelTarget = SmartPanelPage.Filters;
				}
				else if (forCommand.ID == 61477)
				{
					// Forward to custom color palette wizard
					designer.SmartPanelTarget = SmartPanelPage.CustomPaletteColors;
				}

				if (Component != null && Component.Site != null)
				{
					var actionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					actionUIService.ShowUI(Component);
				}
				return CommandStatus.NoError;
			}
			#endregion

			/// <summary>
			/// Maps a clicked chart part to its smart-panel page. Any part not listed, including
			/// none, maps to HomePage, which the rest of the designer treats as "no part selected".
			/// </summary>
			internal static ChartDesigner.SmartPanelPage GetSmartPanelFromPartType(ChartInteractionUI.ChartParts type)
			{
				switch (type)
				{
					case ChartInteractionUI.ChartParts.ChartTitle:
						return SmartPanelPage.Title;
					case ChartInteractionUI.ChartParts.ChartLegend:
						return SmartPanelPage.Legend;
					case ChartInteractionUI.ChartParts.AxisXLine:
						return SmartPanelPage.AxisXLine;
					case ChartInteractionUI.ChartParts.AxisXTitle:
						return SmartPanelPage.AxisXTitle;
					case ChartInteractionUI.ChartParts.AxisXLabel:
						return SmartPanelPage.AxisXLabel;
					case ChartInteractionUI.ChartParts.AxisYLine:
						return SmartPanelPage.AxisYLine;
					case ChartInteractionUI.ChartParts.AxisYLabel:
						return SmartPanelPage.AxisYLabel;
					case ChartInteractionUI.ChartParts.AxisYTitle:
						return SmartPanelPage.AxisYTitle;
					case ChartInteractionUI.ChartParts.PlotArea:
						return SmartPanelPage.PlotArea;
					case ChartInteractionUI.ChartParts.ReferenceLine:
						return SmartPanelPage.ReferenceLine;
					default:
						return SmartPanelPage.HomePage;
				}
			}

			#region UICommand status update

			private CommandState UpdateDeleteCommandStatus(int cookie)
			{

				// The state arguments are, in order, supported, valid and checked (see
				// UpdateTypeStatus). Delete is supported only while the data adorners are visible,
				// and valid only when a data series or a grouping is selected.
				bool isEnabled = designer.chartUI.SelectedItem is DesignChartSeries || designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries;
				return new CommandState(designer.chartUI.DataAdornersVisible, isEnabled, false);
			}
			private CommandState UpdatePropertiesStatus(int cookie)
			{
				// Properties is supported only while a chart part is selected.
				// UpdateOpenChartSmartPanel is its complement on that first flag. Both become
				// invalid while the type selector is showing.
				return new CommandState(designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
			}

			private CommandState UpdateOpenChartSmartPanel(int cookie)
			{
				return new CommandState(!designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
			}

			private CommandState UpdateSelectedItemCommandStatus(int cookie)
			{
				// The cookie is the command ID. The first switch checks whether the selection
				// belongs to the command's family: IDs 306/309/312/315 need a data series,
				// 307/310/313/316 a dynamic series grouping, and 308/311/314/317 a dynamic
				// category grouping.
				bool isSelectionValid = false;
				switch (cookie)
				{
					case 306:
					case 309:
					case 312:
					case 315:
						isSelectionValid = designer.chartUI.SelectedItem is DesignChartSeries;
						break;
					case 307:
					case 310:
					case 313:
					case 316:
						DesignDynamicCategoriesSeries seriesDynamic = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
						isSelectionValid = seriesDynamic != null && seriesDynamic.Name == "DynamicSeries";
						break;
					case 308:
					case 311:
					case 314:
					case 317:
						seriesDynamic = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
						isSelectionValid = seriesDynamic != null && seriesDynamic.Name == "DynamicCategories";
						break;
				}
				// Add commands (306-308) are supported only when the selection does not match
				// their family, and Insert commands (309-311) only when it does. Edit and delete
				// commands fall through: they are always supported but valid only on a match. For
				// example, cookie 310 with a dynamic series grouping selected gives (true, true,
				// false).
				switch (cookie)
				{
					case 306:
					case 307:
					case 308:
						return new CommandState(!isSelectionValid, true, false);
					case 309:
					case 310:
					case 311:
						return new CommandState(isSelectionValid, true, false);
				}
				return new CommandState(true, isSelectionValid, false);
			}

			private CommandState UpdateTypeStatus(int cookie)
			{
				bool selected = false;
				// The command is rebuilt from the reports command group and the cookie. It is
				// checked only when its mapped type and subtype both equal the chart's current
				// ones, so exactly the current chart type shows as checked, for example ID 325 for
				// Line with Smooth.
				CommandID request = new CommandID(UIContexts.ReportsUICommandsGroup, cookie);
				GrapeCity.ActiveReports.PageReportModel.ChartType fromCommand;
				GrapeCity.ActiveReports.PageReportModel.ChartSubtype type;
				if (GetChartTypeFromCommand(request, out fromCommand, out type))
				{
					if (designer.ReportItem.Type == fromCommand)
					{
						if (designer.ReportItem.Subtype == type)
						{
							selected = true;
						}
					}
				}
				return new CommandState(/*isSupported*/ true, /*isValid*/ true, /*isChecked*/ selected);
			}
			#endregion

			#endregion
		}

		#endregion

		#region Data members
		/// <summary>
		/// Cached rendering control, created on first read of DesignTimeChart. Setting it to null
		/// forces a rebuild on the next read, which happens in Initialize and when the control's
		/// definition no longer matches ReportItem.
		/// </summary>
		private DesignChartControl _designTimeChart;

		// This flag tells property handlers that triggering them is the result of an 
		// internal change triggered by the designer in response to changes to related shadow properties.
		private bool _suppressSync = false;

		// The Smart Panel page to be open by the edit verbs of the chart
		private SmartPanelPage _smartPanelTarget = SmartPanelPage.HomePage;

		private const string CategoryNameFormat = "{0}_CategoryGroup{1}";
		private const string SeriesNameFormat = "{0}_SeriesGroup{1}";

		internal DesignChartControl DesignTimeChart
		{
			get
			{
				if (_designTimeChart == null)
				{
					// The control needs the site's expression evaluator, so this getter must not
					// be read before the component is sited.
					GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService expressionService = Component.Site.GetService<GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService>();
					_designTimeChart = new DesignChartControl(ReportItem, Component.Site, expressionService);
				}
				return _designTimeChart;
			}
		}

		internal SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		public IWizardNavigator CreateWizard()
		{
			// Runs each time the smart panel is shown and picks the builder for the current
			// target. Several pages share a builder: PlotArea, Title and Appearance use the
			// appearance panel; the three X-axis pages use the X-axis panel; and the Y-axis pages
			// plus ReferenceLine use the Y-axis panel. The target is not reset here, so it stays
			// in effect until something sets it again.
			switch (_smartPanelTarget)
			{
				case SmartPanelPage.Legend:
					return ChartSmartPanelBuilder.BuildLegendChildSmartPanel(this);
				case SmartPanelPage.Data:
					return ChartSmartPanelBuilder.BuildDataChildSmartPanel(this);
				case SmartPanelPage.PlotArea:
				case SmartPanelPage.Title:
				case SmartPanelPage.Appearance:
					return ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(this);
				case SmartPanelPage.SeriesGrouping:
					return ChartSmartPanelBuilder.BuildSeriesGroupingSmartPanel(this);
				case SmartPanelPage.CategoryGrouping:
					return ChartSmartPanelBuilder.BuildCategoryGroupingSmartPanel(this);
				case SmartPanelPage.DataValues:
					return ChartSmartPanelBuilder.BuildDataValuesSmartPanel(this);
				case SmartPanelPage.Filters:
					return ChartSmartPanelBuilder.BuildFiltersSmartPanel(this);
				case SmartPanelPage.CustomPaletteColors:
					return ChartSmartPanelBuilder.BuildCustomPaletteColorsPanel(this);
				case SmartPanelPage.AxisXLine:
				case SmartPanelPage.AxisXLabel:
				case SmartPanelPage.AxisXTitle:
					return ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this);
				case SmartPanelPage.AxisYLine:
				case SmartPanelPage.AxisYLabel:
				case SmartPanelPage.AxisYTitle:
				case SmartPanelPage.ReferenceLine:
					return ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this);
				default:
					return ChartSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}
		#endregion

		/// <summary>
		/// For charts, copying properties from another report item intentionally does nothing.
		/// </summary>
		public override void CopyReportItemProperties(PageReportModel.ReportItem fromItem)
		{
		}

		internal PageReportModel.Chart ReportItem
		{
			get { return base.ReportItem as PageReportModel.Chart; }
		}

		public override Glyph ControlGlyph
		{
			get
			{
				// chartUI is created in Initialize, so the glyph is null before that.
				if (chartUI == null)
				{
					return null;
				}
				return chartUI.ControlGlyph;
			}
		}

		#region Static members

		static ChartDesigner()
		{
			// Style properties reported by StyleProperties. The same static array is returned to
			// every caller.
			StylesArray = new Styles[] { Styles.BackgroundImage,   Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor, Styles.Color, Styles.Font, Styles.Format, Styles.Padding, Styles.TextAlign, Styles.TextDecoration, Styles.VerticalAlign, Styles.Direction, Styles.WritingMode, Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage, Styles.NumeralVariant};

			#region Chart type map
			// Each type and subtype pair occurs once and each ID occurs once, so the lookups in
			// both directions give a unique answer.
			typeCommandMap = new ChartTypeCommand[]
			{
				new ChartTypeCommand(ChartType.Area, ChartSubtype.Plain, 332),
				new ChartTypeCommand(ChartType.Area, ChartSubtype.Stacked, 333),
				new ChartTypeCommand(ChartType.Area, ChartSubtype.PercentStacked, 334),
				new ChartTypeCommand(ChartType.Bar, ChartSubtype.Plain, 321),
				new ChartTypeCommand(ChartType.Bar, ChartSubtype.Stacked, 322),
				new ChartTypeCommand(ChartType.Bar, ChartSubtype.PercentStacked, 323),
				new ChartTypeCommand(ChartType.Polar, ChartSubtype.Plain, 365),
				new ChartTypeCommand(ChartType.Bubble, ChartSubtype.Plain, 331),
				new ChartTypeCommand(ChartType.Column, ChartSubtype.Plain, 318),
				new ChartTypeCommand(ChartType.Column, ChartSubtype.Stacked, 319),
				new ChartTypeCommand(ChartType.Column, ChartSubtype.PercentStacked, 320),
				new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Plain, 335),
				new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Exploded, 336),
				new ChartTypeCommand(ChartType.Funnel, ChartSubtype.Plain, 340),
				new ChartTypeCommand(ChartType.Gantt, ChartSubtype.Plain, 347),
				new ChartTypeCommand(ChartType.Pareto, ChartSubtype.Plain, 343),
				new ChartTypeCommand(ChartType.Line, ChartSubtype.Plain, 324),
				new ChartTypeCommand(ChartType.Line, ChartSubtype.Smooth, 325),
				new ChartTypeCommand(ChartType.Pie, ChartSubtype.Plain, 326),
				new ChartTypeCommand(ChartType.Pie, ChartSubtype.Exploded, 327),
				new ChartTypeCommand(ChartType.FilledRadar, ChartSubtype.Plain, 346),
				new ChartTypeCommand(ChartType.Radar, ChartSubtype.Plain, 341),
				new ChartTypeCommand(ChartType.MarkedRadar, ChartSubtype.Plain, 345),
				new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Plain, 328),
				new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Line, 329),
				new ChartTypeCommand(ChartType.Scatter, ChartSubtype.SmoothLine, 330),
				new ChartTypeCommand(ChartType.Stock, ChartSubtype.HighLowClose, 337),
				new ChartTypeCommand(ChartType.Stock, ChartSubtype.OpenHighLowClose, 338),
				new ChartTypeCommand(ChartType.Stock, ChartSubtype.Candlestick, 339),
				new ChartTypeCommand(ChartType.Pyramid, ChartSubtype.Plain, 342)
			};
			#endregion
			#region DsrLocalizer registration
			// When the culture service is registered, it records the default size for newly placed
			// charts. When it is absent, this registration is skipped.
			DesignerCultureService dsrLocalizer = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (dsrLocalizer != null)
			{
				dsrLocalizer.AddPreferableComponentSize(typeof(ChartDesigner), new DesignSize(
					dsrLocalizer.ChartDefaultWidth,
					dsrLocalizer.ChartDefaultHeight));
			}
			#endregion
		}

		#endregion

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// For changes to this chart or to its style designer, the steps run in this order.
			// Part glyphs are rebuilt when the name or value axes change. Series types are synced
			// on a Type or Subtype change. Chart data wrappers are dropped when ChartData changes
			// or the member is unknown. Finally the design-time chart is discarded, invalidated or
			// reset.
			if (e != null)
			{
				if (e.Component == Component || IsComponentStyleDesigner(e.Component))
				{
					if (e.Member != null)
					{
						if (e.Member.Name == "ComponentName" || e.Member.Name == "ChartValueAxes")
						{
							chartUI.CreateSelectablePartsGlyphs();
						}
					}
					if (_designTimeChart != null)
					{
						if (e.Member != null)
						{
							if (e.Member.Name == "Type" || e.Member.Name == "Subtype")
							{
								// Undo restores each series' type itself. SetChartType raises
								// _suppressSync while it writes Type, so the sync runs once, on
								// the Subtype change, after both new values are already on the
								// chart.
								if (!UndoService.UndoInProgress && !_suppressSync)
								{
									SyncChartAndSeriesType();
								}
							}
						}
						// A null member means the whole component may have changed. The cached
						// wrappers are destroyed here, and the ChartData getter rebuilds them on
						// the next read.
						if (e.Member == null || e.Member.Name == "ChartData")
						{
							DestroyChartData();
						}
						// A control built for another definition is discarded and rebuilt lazily.
						// A size change only needs a repaint. Any other change except a move
						// resets the control, while a location change leaves it untouched.
						if (_designTimeChart.ChartDefinition != ReportItem)
						{
							_designTimeChart = null;
						}
						else if (e.Member != null && e.Member.Name == "ComponentSize")
						{
							_designTimeChart.Invalidate();
						}
						else if (e.Member == null || e.Member.Name != "ComponentLocation")
						{
							_designTimeChart.Reset();
						}
					}
				}
			}

			// Delegate the notification to the chart's UI
			if (Component == e.Component)
			{
				chartUI.OnComponentChanged(sender, e);
			}
			// Glyph bounds are flagged for recalculation on every notification, including changes
			// to unrelated components.
			chartUI.UpdateGlypsBounds = true;
			base.OnComponentChanged(sender, e);
			if (chartUI.DataAdornersVisible)
			{
				chartUI.InvalidateChart(ChartInteractionUI.ChartParts.AllAdornments);
			}
		}

		private void SyncChartAndSeriesType()
		{
			// Copies the chart's type and subtype onto each series that differs in either value.
			// When a series' new type cannot be mixed, it is also bound to the first value axis,
			// or to null if the chart has none. When no series differs, the method returns without
			// opening a transaction.
			var chart = _designTimeChart.ChartDefinition;

			var mismatchingSeries = chart.ChartData
				.Where(chartSeries => chartSeries.Type != chart.Type || chartSeries.Subtype != chart.Subtype)
				.ToArray();

			if (!mismatchingSeries.Any())
				return;

			// All series updates share one transaction, so they serialize and undo together.
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				foreach (var chartSeries in mismatchingSeries)
				{
					chartSeries.Type = chart.Type;
					chartSeries.Subtype = chart.Subtype;
					if (!chartSeries.Type.IsMixable())
					{
						chartSeries.ValueAxisName = chart.ChartValueAxes.Select(axis => axis.Axis.Name).FirstOrDefault();
					}
				}
			}
			finally
			{
				EndTransaction();
			}
		}

		protected override void OnScaleChanged(object sender, EventArgs e)
		{	
			// A scale change makes the cached glyph bounds stale, so they are marked for
			// recalculation before the base handler runs.
			chartUI.UpdateGlypsBounds = true;
			base.OnScaleChanged(sender, e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (_designTimeChart != null)
			{
				_designTimeChart.Invalidate();
			}
			base.OnSizeChanged(e);
		}

		public override void InitializeComponentDefaults()
		{
			// Sets up a newly created chart. It gets a centred title, a right-centre column
			// legend, visible X and Y axes with captions, a transparent plot area, and 3D turned
			// off but preset to 20-degree rotation and inclination. Existing chart data is
			// cleared.
			base.InitializeComponentDefaults();

			ReportItem.Title = new Title();
			ReportItem.Title.Style.TextAlign = ExpressionInfo.FromString("Center");
			ReportItem.Title.Caption = ExpressionInfo.FromString("Chart title");

			ReportItem.Legend = new Legend();
			ReportItem.Legend.Visible = true;
			ReportItem.Legend.UseSmartSettings = true;
			ReportItem.Legend.Layout = LegendLayout.Column;
			ReportItem.Legend.Position = LegendPosition.RightCenter;

			ReportItem.CategoryAxis = new ValueCategoryAxis();
			ReportItem.CategoryAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis X");
			ReportItem.CategoryAxis.Axis.Visible = true;

			ReportItem.ValueAxis = new ValueCategoryAxis();

			ReportItem.ValueAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis Y");
			ReportItem.ValueAxis.Axis.Visible = true;

			ReportItem.PlotArea = new PlotArea();
			ReportItem.PlotArea.Style.BackgroundColor = ExpressionInfo.FromString("Transparent");

			ReportItem.ThreeDProperties.Enabled = false;
			ReportItem.ThreeDProperties.ProjectionMode = ThreeDPropertiesProjectionMode.Orthographic;
			ReportItem.ThreeDProperties.Rotation = 20;
			ReportItem.ThreeDProperties.Inclination = 20;
			ReportItem.ThreeDProperties.Shading = ThreeDPropertiesShading.Real;

			ReportItem.ChartData.Clear();

			// Display the chart type selector
			DisplayTypeSelector = true;

			chartUI.ShowChartTypeSelector = true;
			// Part glyphs are rebuilt after the new title, legend, axes and plot area exist, so
			// each of them can be selected.
			chartUI.CreateSelectablePartsGlyphs();
		}

		private readonly DesignerVerbCollection _chartPartVerbs = new DesignerVerbCollection();
		private readonly DesignerVerbCollection _chartVerbs = new DesignerVerbCollection();

		public ChartDesigner()
		{
			// Counter used to name default static series. The first one is "Value1", the next
			// "Value2", and so on. It belongs to this designer instance and never goes down, so
			// deleted numbers are not reused.
			nextDataLabel = 1;
		}

		public override void Initialize(IComponent component)
		{
			// base.Initialize must run first, because ReportItem and the ChartActionList
			// constructor both depend on the component it assigns.
			base.Initialize(component);

			AccessibleName = component.Site.Name;
			// Shadow proxies and the dataset parameter properties are registered before the action
			// list is added. Their descriptors are read later, when GetSortedActionItems runs.
			AddShadowProxies(component);
			DatasetParametersDesigner<PageReportModel.Chart> datasetDesigner = new DatasetParametersDesigner<PageReportModel.Chart>(ReportItem);
			GrabProperties(datasetDesigner);
			ActionLists.Add(new ChartActionList(this));

			IDesignerHost designerHost = GetService(typeof(IDesignerHost)) as IDesignerHost;
			// The interaction UI is created after the action list. Until this line, ControlGlyph
			// returns null.
			chartUI = new ChartInteractionUI(this, designerHost);
			_designTimeChart = null;
			CreateVerbs();
		}
		private void CreateVerbs()
		{
			// Chart part verbs
			DesignerVerb chartBoxVerb = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, delegate
			{
				OpenSmartPanel();
			});


			// Chart object verbs
			DesignerVerb verbChartAppearance = new DesignerVerb(CommonResources.ChartAppearanceLinkText, delegate
			{
				// Each chart verb sets its own target page before opening, which CreateWizard then
				// reads.
				SmartPanelTarget = SmartPanelPage.Appearance;
				OpenSmartPanel();
			});

			DesignerVerb verbChartData = new DesignerVerb(CommonResources.ChartDataLinkText, delegate
			{
				SmartPanelTarget = SmartPanelPage.Data;
				OpenSmartPanel();
			});

			DesignerVerb verbChartLegend = new DesignerVerb(CommonResources.ChartLegendLinkText, delegate
			{
				SmartPanelTarget = SmartPanelPage.Legend;
				OpenSmartPanel();
			});

			DesignerVerb verbChartXAxis = new DesignerVerb(CommonResources.ChartXAxisLinkText, delegate
			{
				SmartPanelTarget = SmartPanelPage.AxisXLabel;
				OpenSmartPanel();
			});

			DesignerVerb verbChartYAxis = new DesignerVerb(CommonResources.ChartYAxisLinkText, delegate
			{
				SmartPanelTarget = SmartPanelPage.AxisYLabel;
				OpenSmartPanel();
			});

			// Two fixed verb sets are built once here. Verbs chooses between them each time it is
			// read.
			_chartPartVerbs.AddRange(new DesignerVerb[] { chartBoxVerb });
			_chartVerbs.AddRange(new DesignerVerb[] { verbChartAppearance, verbChartData, verbChartLegend, verbChartXAxis, verbChartYAxis });
		}

		internal bool IsPartSelected
		{
			// True when the active part maps to any page other than HomePage. It decides which
			// verbs are shown, which target OpenSmartPanel uses, and the state of the properties
			// and open-panel commands.
			get { return ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType) != SmartPanelPage.HomePage; }
		}

		#region Dispose

		private bool isDisposed = false;

		/// <summary>
		/// Overridden to dispose the chart UI and the design-time chart data.
		/// </summary>
		/// <param name="disposing"><B>True</B> to perform normal (explicit) disposing. <b>False</b> to finalize the object.</param>
		protected override void Dispose(bool disposing)
		{
			// A repeated call returns immediately. On the first call the finally block runs
			// base.Dispose even if cleanup throws, but isDisposed is set only when the cleanup
			// completes.
			if (isDisposed)
			{
				return;
			}
			try
			{
				if (disposing)
				{
					if (chartUI != null)
					{
						chartUI.Dispose();
					}
					// The chart series wrapper components are destroyed through the designer host
					// before the rendering control is reset.
					DestroyChartData();
					if (_designTimeChart != null)
					{
						_designTimeChart.Reset();
					}
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion
		#region StyleProperties

		/// <summary>
		/// Gets a collection of names for all supported style properties.
		/// </summary>
		/// <value>A collection of property names in an array of strings.</value>
		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		[ShadowProperty("DisplayTypeSelector", "DisplayTypeSelector")]
		[Browsable(false)]
		private bool DisplayTypeSelector
		{
			// The setting is stored on the chart model through its own accessor methods.
			// SetChartType writes false through the shadow property named here.
			get { return ReportItem.DisplayTypeSelector(); }
			set { ReportItem.SetTypeSelectorVisibility(value); }
		}

		#endregion
		#region Shadow properties

		[ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo AccessibleInfo
		{
			// Maps the AccessibleDescription of the chart model to a shadow property that is
			// serialized and shown.
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		[ShadowProperty("PropertyChartData", "PropertyChartDataDescription")]
		[Category("Data")]
		[Browsable(false)]
		private DesignChartData ChartData
		{
			get
			{
				// While any wrapper is being built (level above zero), every lazy wrapper getter
				// returns null instead of starting another construction. Callers reached during
				// that window must handle null.
				if(IsInitializingProperties)
				{
					return null;
				}
				if (chartData == null)
				{
					// Construction runs inside the guard, so the level returns to its previous
					// value when the using block exits, even if the constructor throws.
					using (BeginInitializingProperties())
					{
						chartData = new DesignChartData(this);
					}
				}
				return chartData;
			}
		}

		[ShadowProperty("PropertySeriesGroupings", "PropertySeriesGroupingsDescription")]
		[Category("Data")]
		[Browsable(false)]
		private DesignSeriesGroupings SeriesGroupings
		{
			get
			{
				if (IsInitializingProperties)
				{
					return null;
				}
				if (seriesGroupings == null)
				{
					using (BeginInitializingProperties())
					{
						// Series grouping wrappers are also created lazily under the same guard
						// and cached until the designer replaces them.
						seriesGroupings = new DesignSeriesGroupings(this);
					}
				}
				return seriesGroupings;
			}
		}

		[ShadowProperty("PropertyCategoryGroupings", "PropertyCategoryGroupingsDescription")]
		[Category("Data")]
		[Browsable(false)]
		private DesignCategoryGroupings CategoryGroupings
		{
			get
			{
				if (IsInitializingProperties)
				{
					return null;
				}
				if (categoryGroupings == null)
				{
					using (BeginInitializingProperties())
					{
						categoryGroupings = new DesignCategoryGroupings(this);
					}
				}
				return categoryGroupings;
			}
		}

		[ShadowProperty("PropertyThreeDProperties", "PropertyThreeDPropertiesDescription")]
		[Category("Appearance")]
		[Browsable(false)]
		internal DesignThreeDProperties ThreeDProperties
		{
			get
			{
				if(IsInitializingProperties)
				{
					return null;
				}
				if (designThreeDProperties == null)
				{
					using(BeginInitializingProperties())
					{
						// Unlike the other wrappers, this one wraps the chart model directly
						// rather than the designer.
						designThreeDProperties = new DesignThreeDProperties(ReportItem);
					}
				}
				return designThreeDProperties;
			}
		}


		[Category("Appearance")]
		[ShadowProperty("PropertyChartPalette", "PropertyChartPaletteDescription")]
		[Editor(typeof(ChartPaletteUiTypeEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(ChartPaletteTypeConverter))]
		[ForceConvert(true)]
		internal string Palette
		{
			// Passes the palette name through to the chart. The converter and editor attributes
			// control how it is shown and edited in the property grid.
			get { return ReportItem.ChartPalette; }
			set { ReportItem.ChartPalette = value; }
		}

		/// <summary>
		/// Presents chart properties in Properties window
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			// A fresh Chart instance serves as the template that the property expressions read
			// their metadata from. Filters starts as a new list copied from that template's
			// filters and is exposed through this designer with a filter editor.
			var ri = new PageReportModel.Chart();
			Filters = ri.Filters.ToList();
			// Appearance
			AddProperty(ri, x => x.Title, new Attribute[] { Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(Design.Resources.Ddr.Resources.PropertyChartTitleDescription), new DisplayNameAttribute(Design.Resources.Ddr.Resources.PropertyChartTitle) });
			AddProperty(ri, x => x.CategoryAxis, new Attribute[] { Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyXAxisDescription), new DisplayNameAttribute(CommonResources.PropertyXAxis) });
			AddProperty(ri, x => x.ValueAxis, new Attribute[] { Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyYAxisDescription), new DisplayNameAttribute(CommonResources.PropertyYAxis) });
			AddProperty(ri, x => x.PlotArea, new Attribute[] { Categories.Appearance, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyPlotAreaDescription), new DisplayNameAttribute(CommonResources.PropertyPlotArea) });
			AddProperty(ri, x => x.Legend, new Attribute[] { Categories.Data, BrowsableAttribute.No, new DescriptionAttribute(CommonResources.PropertyLegendDescription), new DisplayNameAttribute(CommonResources.PropertyLegend) });
			// Type and Subtype are the shadow properties that SetChartType writes by name. Their
			// changes raise the notifications that OnComponentChanged uses to sync series types.
			AddProperty(ri, x => x.Type, true, new Attribute[] { Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyChartTypeDescription), new DisplayNameAttribute(CommonResources.PropertyChartType), new TypeConverterAttribute(typeof(ResourceEnumConverter)) });
			AddProperty(ri, x => x.Subtype, true, new Attribute[] { Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyChartSubtypeDescription), new DisplayNameAttribute(CommonResources.PropertyChartSubtype), new TypeConverterAttribute(typeof(ResourceEnumConverter)) });
			AddProperty(ri, x => x.ChartCustomPaletteColors, new Attribute[] { Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyChartCustomPaletteColorsDescription), new DisplayNameAttribute(CommonResources.PropertyChartCustomPaletteColors) });
			AddProperty(ri, x => x.PointWidth, new Attribute[] { Categories.Appearance, new DescriptionAttribute(CommonResources.PropertyPointWidthDescription), new DisplayNameAttribute(CommonResources.PropertyPointWidth) });
			// Data
			AddProperty(ri, x => x.DataSetName, new Attribute[] { Categories.Data, new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataSetName) });
			AddProperty(ri, x => x.NoRows, new Attribute[] { Categories.Data, new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows) });
			AddProperty(this, x => x.Filters, new Attribute[] { Categories.Data, new EditorAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors.FiltersUiTypeEditor<PageReportModel.ReportItem>), typeof(UITypeEditor)), new DescriptionAttribute(CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(CommonResources.PropertyFilters) });
			// Layout
			if (!ReportHelper.IsDashboardReport(component))
			{
				AddProperty(ri, x => x.PageBreakAtStart, new Attribute[] { Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartStartDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart) });
				AddProperty(ri, x => x.PageBreakAtEnd, new Attribute[] { Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartEndDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd) });
			}
			AddProperty(ri, x => x.NewPage, new Attribute[] { Categories.Layout, new DefaultValueAttribute(PageReportModel.StartNewPage.None), new DisplayNameAttribute(Design.Resources.Ddr.Resources.PropertyNewPage), new DescriptionAttribute(Design.Resources.Ddr.Resources.PropertyNewPageDescription) });
			// Not displayed at all
			AddProperty(ri, x => x.ChartValueAxes, new Attribute[] { new BrowsableAttribute(false) });
		}
		public List<Filter> Filters { get; private set; }
		/// <summary>
		/// Interaction UI that handles part selection, glyphs, adorners and the type selector. It
		/// is created in Initialize and disposed with the designer.
		/// </summary>
		private ChartInteractionUI chartUI;
		/// <summary>
		/// Cached chart data wrappers. They are dropped by DestroyChartData, and the ChartData
		/// getter rebuilds them.
		/// </summary>
		private DesignChartData chartData;
		private DesignSeriesGroupings seriesGroupings;
		private DesignCategoryGroupings categoryGroupings;
		private DesignThreeDProperties designThreeDProperties;
		/// <summary>
		/// Nesting depth of active BeginInitializingProperties scopes. It is zero outside any
		/// scope.
		/// </summary>
		private int initializingPropertiesLevel;
		private bool IsInitializingProperties
		{
			get { return initializingPropertiesLevel > 0; }
		}

		private IDisposable BeginInitializingProperties()
		{
			return new InitializingPropertiesTransaction(this);
		}

		#endregion

		#region ShowEditor support

		/// <summary>
		/// Looks for a <see cref="PageReportModel.SeriesGrouping"/> in <paramref name="seriesGroupingCollection"/> having
		/// <see cref="PageReportModel.DynamicCategoriesSeries.Grouping.Name"/> equal to <c>string.Format(SeriesNameFormat, <see cref="PageReportModel.ReportItem.Name"/>, number)</c>
		/// </summary>
		/// <param name="seriesGroupingCollection">The collection to look into</param>
		/// <param name="number">The index to generate the name to look for</param>
		/// <returns></returns>
		private bool SeriesGroupingNameExixts(PageReportModel.SeriesGroupingCollection seriesGroupingCollection, int number)
		{
			// Names are compared case-insensitively. For example, for a chart named Chart1 and
			// number 2, the text searched for is "Chart1_SeriesGroup2".
			string toFind = string.Format(SeriesNameFormat, ReportItem.Name, number);
			foreach (SeriesGrouping current in seriesGroupingCollection)
			{
				if (string.Compare(current.DynamicSeries.Grouping.Name, toFind, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Looks for a <see cref="PageReportModel.CategoryGrouping"/> in <paramref name="categoryGroupingCollection"/> having
		/// <see cref="PageReportModel.DynamicCategoriesSeries.Grouping.Name"/> equal to <c>string.Format(CategoryNameFormat, <see cref="PageReportModel.ReportItem.Name"/>, number)</c>
		/// </summary>
		/// <param name="categoryGroupingCollection">The collection to look into</param>
		/// <param name="number">The index to generate the name to look for</param>
		/// <returns></returns>
		private bool CategoryGroupingNameExists(PageReportModel.CategoryGroupingCollection categoryGroupingCollection, int number)
		{
			// The same pattern with the category format. Chart1 and number 3 give
			// "Chart1_CategoryGroup3", matched without regard to case.
			string toFind = string.Format(CategoryNameFormat, ReportItem.Name, number);
			foreach (CategoryGrouping current in categoryGroupingCollection)
			{
				string name = current.DynamicCategories.Grouping.Name;
				if (string.Compare(toFind, name, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Generates a new unique name for a <see cref="DesignSeriesGrouping"/>
		/// </summary>
		public string GetNewSeriesGroupingName()
		{
			// Returns the smallest free number starting at 1, so gaps are reused. For example, if
			// groups 1 and 3 exist, the result ends in "_SeriesGroup2".
			int i = 1;
			while (SeriesGroupingNameExixts(ReportItem.SeriesGroupings, i))
			{
				i++;
			}
			return string.Format(SeriesNameFormat, ReportItem.Name, i);
		}

		/// <summary>
		/// Generates a new unique name for a <see cref="DesignCategoryGrouping"/>
		/// </summary>
		/// <returns></returns>
		public string GetNewCategoriesGroupingName()
		{
			// Same search over the category groupings. With none present, the result ends in
			// "_CategoryGroup1".
			int i = 1;
			while (CategoryGroupingNameExists(ReportItem.CategoryGroupings, i))
			{
				i++;
			}
			return string.Format(CategoryNameFormat, ReportItem.Name, i);
		}

		/// <summary>
		/// Adds a static series into <see cref="ChartData"/> and <see cref="SeriesGroupings"/>
		/// </summary>
		/// <param name="index">The index to insert into</param>
		private void AddStaticSeries(int index)
		{
			// The default static series gets label "ValueN" from the counter, an empty value
			// expression and no dataset. The counter advances even if the insert later fails.
			AddStaticSeries(index, ExpressionInfo.FromString(string.Format("Value{0}", nextDataLabel++)), ExpressionInfo.FromString(string.Empty), string.Empty);
		}

		private void AddStaticSeries(int index, ExpressionInfo label, ExpressionInfo dataValue, string dataSetName)
		{
			// Everything runs in one transaction. A dataset name is adopted only when the chart
			// has none. The series goes into the static grouping, and a matching ChartSeries is
			// inserted into ChartData at the same index. That keeps position i of the static
			// series aligned with ChartData[i], which the insert and delete commands rely on.
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				if (ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
				{
					ReportItem.DataSetName = dataSetName;
				}

				DesignSeriesGroupings seriesGroupings = SeriesGroupings;
				DesignSeriesGrouping groupingToAddSeries = null;

				//if a static series group already exists, find it.
				foreach (DesignSeriesGrouping designSeriesGrouping in seriesGroupings)
				{
					// The loop does not stop at the first match. If several groupings hold static
					// series, the last one is used.
					if (designSeriesGrouping.StaticSeries != null && designSeriesGrouping.StaticSeries.Count > 0)
					{
						groupingToAddSeries = designSeriesGrouping;
					}
				}

				// prepare all necessary objects
				StaticMember staticMember = new StaticMember();
				staticMember.Label = label;
				// When no grouping holds static series yet, a new empty grouping is added and used
				// instead.
				if(groupingToAddSeries == null)
				{
					SeriesGrouping newGrouping = new SeriesGrouping();
					int newIndex = seriesGroupings.Add(newGrouping);
					groupingToAddSeries = seriesGroupings[newIndex];
				}

				// if the index is out of range, set index to insert as the last item
				if (index < 0 || index > groupingToAddSeries.StaticSeries.Count)
				{
					index = groupingToAddSeries.StaticSeries.Count;
				}
				//insert the new element into the collection
				groupingToAddSeries.StaticSeries.Insert(index, staticMember);

				DesignChartData chartData = ChartData;
				var dataValueObj = new DataValue();
				dataValueObj.Value = dataValue;
				var dataPoint = new DataPoint();
				dataPoint.DataValues.Add(dataValueObj);
				// The new series copies the chart's current type and subtype and binds to the
				// first value axis, or to null if there are none. This is the same rule
				// SyncChartAndSeriesType applies.
				ChartSeries chartTypeObj = new ChartSeries { Type = ReportItem.Type, Subtype = ReportItem.Subtype, 
					ValueAxisName = ReportItem.ChartValueAxes.Select(axis => axis.Axis.Name).FirstOrDefault() };
				chartTypeObj.DataPoints.Add(dataPoint);
				chartData.Insert(index, chartTypeObj);
			}
			finally
			{
				EndTransaction();
			}
		}

		/// <summary>
		/// Adds a category into <see cref="PageReportModel.Chart.CategoryGroupings"/>
		/// </summary>
		/// <param name="index">The index to insert into</param>
		private void AddCategory(int index)
		{
			// A default category gets an empty label, the next free generated grouping name, a
			// fixed literal group expression and no dataset.
			AddCategory(index, ExpressionInfo.FromString(string.Empty), GetNewCategoriesGroupingName(), ExpressionInfo.FromString("\"\""), string.Empty);
		}

		private void AddCategory(int index, ExpressionInfo label, string groupingName, ExpressionInfo groupingExpression, string dataSetName)
		{
			// The label is stored on both the dynamic categories and its grouping. An out-of-range
			// index appends: with 2 category groupings, index 5 becomes 2. The insert happens
			// inside one transaction.
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				if (ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
				{
					ReportItem.DataSetName = dataSetName;
				}
				// if the index is out of range, set index to insert as the last item
				if (index < 0 || index > CategoryGroupings.Count)
				{
					index = CategoryGroupings.Count;
				}
				var dynamicCategoriesSeries = new DynamicCategoriesSeries();
				dynamicCategoriesSeries.Label = label;
				dynamicCategoriesSeries.Grouping.Label = label;
				dynamicCategoriesSeries.Grouping.Name = groupingName;
				dynamicCategoriesSeries.Grouping.GroupExpressions.Add(groupingExpression);
				var categoryGrouping = new CategoryGrouping();
				categoryGrouping.DynamicCategories = dynamicCategoriesSeries;
				CategoryGroupings.Insert(index, categoryGrouping);
			}
			finally
			{
				EndTransaction();
			}
		}

		/// <summary>
		/// Adds a dynamic series into <see cref="PageReportModel.Chart.SeriesGroupings"/>
		/// </summary>
		/// <param name="index">The index to insert into</param>
		private void AddDynamicSeries(int index)
		{
			// A default series grouping is built the same way as a default category, using the
			// next free series grouping name.
			AddDynamicSeries(index, ExpressionInfo.FromString(string.Empty), GetNewSeriesGroupingName(), ExpressionInfo.FromString("\"\""), string.Empty);
		}

		private void AddDynamicSeries(int index, ExpressionInfo label, string groupingName, ExpressionInfo groupingExpression, string dataSetName)
		{
			// Mirrors AddCategory for series groupings, with the same clamping, dataset adoption
			// and single transaction.
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				if (ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
				{
					ReportItem.DataSetName = dataSetName;
				}
				// if the index is out of range, set index to insert as the last item
				if (index < 0 || index > SeriesGroupings.Count)
				{
					index = SeriesGroupings.Count;
				}
				var dynamicCategoriesSeries = new DynamicCategoriesSeries();
				dynamicCategoriesSeries.Label = label;
				dynamicCategoriesSeries.Grouping.Label = label;
				dynamicCategoriesSeries.Grouping.Name = groupingName;
				dynamicCategoriesSeries.Grouping.GroupExpressions.Add(groupingExpression);
				var seriesGrouping = new SeriesGrouping();
				seriesGrouping.DynamicSeries = dynamicCategoriesSeries;
				SeriesGroupings.Insert(index, seriesGrouping);
			}
			finally
			{
				EndTransaction();
			}
		}

		/// <summary>
		/// Removes from <see cref="ChartData"/> the <see cref="ChartSeries"/> at the provided index
		/// </summary>
		/// <param name="seriesIndex">The index to remove</param>
		private bool DeleteChartSeries(int seriesIndex)
		{
			// Removes the static member and the ChartData entry at the same index, which keeps the
			// two aligned. The grouping is removed once its last static member is gone. It returns
			// false when there is no static grouping or the index is past the end; callers reject
			// negative indices first. EndTransaction runs on every return path.
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				DesignSeriesGroupings seriesGroupings = SeriesGroupings;
				DesignSeriesGrouping groupingToRemoveSeries = null;


				//if a static series group already exists, find it.
				foreach (DesignSeriesGrouping designSeriesGrouping in seriesGroupings)
				{
					if (designSeriesGrouping.StaticSeries != null && designSeriesGrouping.StaticSeries.Count > 0)
					{
						groupingToRemoveSeries = designSeriesGrouping;
					}
				}

				// if the grouping doesn't exist or seriesIndex is beyond the end of the
				// StaticSeries collection, report a failure.
				if (groupingToRemoveSeries == null)
				{
					// false tells the command handler to report an execution error. The
					// transaction is still closed by the finally block.
					return false;
				}
				else if (seriesIndex > groupingToRemoveSeries.StaticSeries.Count - 1)
				{
					return false;
				}

				groupingToRemoveSeries.StaticSeries.RemoveAt(seriesIndex);
				if (groupingToRemoveSeries.StaticSeries.Count == 0)
				{
					seriesGroupings.Remove(groupingToRemoveSeries);
				}
				ChartData.RemoveAt(seriesIndex);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		/// <summary>
		/// Removes a category from <see cref="ReportItem.CategoryGroupings"/>
		/// </summary>
		/// <param name="index">The index to remove</param>
		private bool DeleteCategory(int index)
		{
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				// if the index is out of range
				if (index < 0 || index >= CategoryGroupings.Count)
				{
					return false;
				}
				CategoryGroupings.RemoveAt(index);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		/// <summary>
		/// Removes a series from a <see cref="ReportItem.SeriesGroupings"/>
		/// </summary>
		/// <param name="index">The index to remove</param>
		private bool DeleteSeries(int index)
		{
			StartTransaction(ReportComponentDesigner.TransactionOption.CompleteSerialization);
			try
			{
				// if the index is out of range
				if (index < 0 || index >= SeriesGroupings.Count)
				{
					return false;
				}
				SeriesGroupings.RemoveAt(index);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		/// <summary>
		/// See the constructor: the next number used for a default static series label.
		/// </summary>
		private int nextDataLabel;

		/// <summary>
		/// Provides a list of <see cref="ReportItem.ChartData"/> for the UI.
		/// </summary>
		/// <returns></returns>
		internal string[] GetStaticSeriesLabels(IComponent selectedItem, out int selectedItemIndex)
		{
			// Labels come only from the first grouping that has static series (note the break). An
			// empty label is shown as "Value n", counted from 1; for example, an unlabeled second
			// series shows "Value 2". The selected index is found by reference in ChartData and
			// stays -1 when there is no match.
			selectedItemIndex = -1;
			List<string> pairs = new List<string>();

			// Collect the list of data
			foreach (SeriesGrouping designSeriesGrouping in ReportItem.SeriesGroupings)
			{
				if (designSeriesGrouping.StaticSeries != null && designSeriesGrouping.StaticSeries.Count > 0)
				{
					for(int i = 0; i < designSeriesGrouping.StaticSeries.Count; i++)
					{
						if(designSeriesGrouping.StaticSeries[i].Label != ExpressionInfo.FromString(string.Empty))
						{
							pairs.Add(designSeriesGrouping.StaticSeries[i].Label.Expression);
						}
						else
						{
							pairs.Add(string.Format("Value {0}", i + 1));
						}
					}		
					break;
				}
			}

			// Locate the selected series
			if(ChartData != null)
			{
				for(int i = 0; i < ChartData.Count; i++)
				{
					if(ChartData[i] == selectedItem)
					{
						selectedItemIndex = i;
					}
				}
			}

			// Done
			return pairs.ToArray();
		}

		/// <summary>
		/// Provides a list of Categories groupings for the UI.
		/// </summary>
		internal string[] GetCategoryGroupingNames(IComponent selectedItem, out int selectedItemIndex)
		{
			// Lists the grouping name of each category grouping that has dynamic categories,
			// reading it through the property bag. The selected index is the position in the
			// returned list (the count before adding), so skipped groupings do not shift it.
			selectedItemIndex = -1;
			List<string> pairs = new List<string>();

			// Collect the list of data
			if (CategoryGroupings != null)
			{
				foreach (DesignCategoryGrouping itemGrouping in CategoryGroupings)
				{
					if (itemGrouping.DynamicCategories != null)
					{
						if (itemGrouping.DynamicCategories == selectedItem)
						{
							selectedItemIndex = pairs.Count;
						}
						GroupingDefinition designGroup = (itemGrouping.DynamicCategories as DesignerPropertyBag).GetValue("Grouping") as GroupingDefinition;
						pairs.Add(designGroup.Name);
					}
				}
			}

			// Done
			return pairs.ToArray();
		}

		/// <summary>
		/// Provides a list of Series groupings for the UI.
		/// </summary>
		internal string[] GetSeriesGroupingNames(IComponent selectedItem, out int selectedItemIndex)
		{
			// Groupings that hold static series are skipped, so only dynamic series groupings are
			// named, and the selected index refers to this filtered list.
			selectedItemIndex = -1;
			List<string> pairs = new List<string>();

			// Collect the list of data
			if (SeriesGroupings != null)
			{
				foreach (DesignSeriesGrouping designSeriesGrouping in SeriesGroupings)
				{
					if (designSeriesGrouping.StaticSeries == null || designSeriesGrouping.StaticSeries.Count <= 0)
					{
						if (designSeriesGrouping.DynamicSeries != null)
						{
							if (designSeriesGrouping.DynamicSeries == selectedItem)
							{
								selectedItemIndex = pairs.Count;
							}
							GroupingDefinition designGroup = (designSeriesGrouping.DynamicSeries as DesignerPropertyBag).GetValue("Grouping") as GroupingDefinition;
							pairs.Add(designGroup.Name);
						}
					}
				}
			}

			// Done
			return pairs.ToArray();
		}

		/// <summary>
		/// Provides a list of categories for passing into the UI.
		/// </summary>
		internal DesignDynamicCategoriesSeries GetDynamicCategoriesAt(int index)
		{
			// Is the parameter outside the list?
			if (index < 0 || index >= CategoryGroupings.Count)
			{
				return null;
			}

			// Search for the provided index
			int storedIndex = 0;
			foreach (DesignCategoryGrouping designCategoryGrouping in CategoryGroupings)
			{
				if (designCategoryGrouping.DynamicCategories != null && (designCategoryGrouping.DynamicCategories as DesignerPropertyBag).GetValue("Label") as ExpressionInfo != null)
				{
					if (storedIndex == index)
					{
						return designCategoryGrouping.DynamicCategories;
					}
					++storedIndex;
				}
			}
			return null;
		}

		/// <summary>
		/// Provides a list of series labels for passing into the UI.
		/// </summary>
		internal DesignDynamicCategoriesSeries GetDynamicSeriesAt(int index)
		{
			// Is the parameter outside the list?
			if (index < 0 || index >= SeriesGroupings.Count)
			{
				return null;
			}

			// Search for the provided index
			int storedIndex = 0;
			foreach (DesignSeriesGrouping designSeriesGrouping in SeriesGroupings)
			{
				if (designSeriesGrouping.StaticSeries == null || designSeriesGrouping.StaticSeries.Count <= 0)
				{
					if (designSeriesGrouping.DynamicSeries != null && (designSeriesGrouping.DynamicSeries as DesignerPropertyBag).GetValue("Label") as ExpressionInfo != null)
					{
						if (storedIndex == index)
						{
							return designSeriesGrouping.DynamicSeries;
						}
						++storedIndex;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Provides a list of series for passing into the UI.
		/// </summary>
		internal DesignChartSeries GetDesignChartSeriesAt(int index)
		{
			// Is the parameter outside the list?
			if (index < 0 || index >= ChartData.Count)
			{
				return null;
			}

			// return the value
			return ChartData[index];
		}

		private int GetCategoryGroupingIndex(DesignDynamicCategoriesSeries item)
		{
			// Matches by reference and returns the position among all category groupings, or -1
			// for a null or unknown item. That is the index the insert and delete methods expect.
			if (item == null)
				return -1;
			foreach (DesignCategoryGrouping itemGrouping in CategoryGroupings)
			{
				if (itemGrouping.DynamicCategories != null && itemGrouping.DynamicCategories == item)
				{
					return CategoryGroupings.IndexOf(itemGrouping);
				}
			}
			return -1;
		}

		private int GetSeriesGroupingIndex(DesignDynamicCategoriesSeries item)
		{
			// Same reference match over the series groupings. The position also counts groupings
			// that hold static series, matching what DeleteSeries and AddDynamicSeries expect.
			if (item == null)
				return -1;
			foreach (DesignSeriesGrouping itemGrouping in SeriesGroupings)
			{
				if (itemGrouping.DynamicSeries != null && itemGrouping.DynamicSeries == item)
				{
					return SeriesGroupings.IndexOf(itemGrouping);
				}
			}
			return -1;
		}

		#endregion

		#region Type Manipulation

		private void ChangeChartType(CommandID forCommand)
		{
			ChartType type;
			ChartSubtype subtype;
			// IDs without a row in the type map are ignored silently.
			if (!GetChartTypeFromCommand(forCommand, out type, out subtype))
			{
				return;
			}
			SetChartType(type, subtype);
		}

		internal void SetChartType(ChartType type, ChartSubtype subtype)
		{
			// Type, Subtype and hiding the type selector form one transaction. Sync is suppressed
			// only while Type is written, so the Subtype notification aligns the series once, with
			// both new values in place.
			StartTransaction();
			try
			{
				_suppressSync = true;
				ShadowProperties["Type"].SetValue(ReportItem, type);
				_suppressSync = false;
				ShadowProperties["Subtype"].SetValue(ReportItem, subtype);
				ShadowProperties["DisplayTypeSelector"].SetValue(this, false);
			}
			finally
			{
				EndTransaction();
			}
		}

		#endregion

		#region Private static

		private static bool GetChartTypeFromCommand(CommandID forCommand, out ChartType type, out ChartSubtype subtype)
		{
			// Only the ID is compared, not the command group. When no row matches, both outputs
			// are left at their defaults and the method returns false.
			type = default(ChartType);
			subtype = default(ChartSubtype);
			foreach (var map in typeCommandMap)
			{
				if (map.ID == forCommand.ID)
				{
					type = map.Type;
					subtype = map.SubType;
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Private data

		/// <summary>
		/// Filled once in the static constructor and returned as-is by StyleProperties.
		/// </summary>
		private static readonly Styles[] StylesArray;

		#endregion

		#region Miscellaneous

		/// <summary>
		/// Provides access to the designer's <see cref="IDesignerHost"/>.
		/// </summary>
		/// <returns>The designer's designer host as an <see cref="IDesignerHost"/>.</returns>
		internal IDesignerHost GetDesignerHost()
		{
			return base.GetDesignerHost();
		}
		#endregion

		#region Chart type map

		private static readonly ChartTypeCommand[] typeCommandMap;

		/// <summary>
		/// Reverse lookup, returning a command in the reports command group. A pair missing from
		/// the map, such as Column with Smooth, returns null.
		/// </summary>
		internal static CommandID GetCommandForChartType(
			GrapeCity.ActiveReports.PageReportModel.ChartType type,
			GrapeCity.ActiveReports.PageReportModel.ChartSubtype subtype)
		{
			foreach (ChartTypeCommand map in typeCommandMap)
			{
				if (map.Type == type)
				{
					if (map.SubType == subtype)
					{
						return new CommandID(UIContexts.ReportsUICommandsGroup, map.ID);
					}
				}
			}
			return null;
		}

		#endregion

		#region Verbs

		public override DesignerVerbCollection Verbs
		{
			get
			{
				// A new collection is built on every read, and its contents depend on whether a
				// chart part is selected at that moment.
				DesignerVerbCollection verbs = new DesignerVerbCollection();

				verbs.AddRange(IsPartSelected ? _chartPartVerbs : _chartVerbs);

				return verbs;
			}
		}

		#endregion
		protected override void OpenSmartPanel()
		{
			// Take the current focus into account
			if (IsPartSelected)
			{
				SmartPanelTarget = ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType);
			}

			// This should open the current chart Smart Panel
			DesignerActionUIService actionUIService = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			// Showing the panel triggers CreateWizard. Focus then returns to this designer.
			// Without the service, nothing happens.
			if (actionUIService != null)
			{
				actionUIService.ShowUI(Component);
				Focus();
			}
		}

        /// <summary>
        /// Deletes the chart data: useful when replacing the chart data.
        /// </summary>
        private void DestroyChartData()
        {
            // Destroys each series wrapper component through the designer host, then clears the
            // cache so the ChartData getter rebuilds it. Without a host, the cache is left in
            // place.
            if (chartData == null) return;
            IDesignerHost host = GetDesignerHost();
            if (host == null) return;

            foreach (DesignChartSeries designer in chartData)
            {
                host.DestroyComponent(designer);
            }
            chartData = null;
        }

        /// <summary>
        /// Returns true if the passed dataSet is compatible with the current chart
        /// </summary>
        internal bool IsDataSetCompatible(IDataSet dataSet)
		{
			// A dataset is compatible when the chart has no dataset yet, or when the names match
			// ignoring case under the current culture. For example, "Sales" and "SALES" are
			// compatible.
			if (null == dataSet              // Null datasets do not exist
				|| (ReportItem.DataSetName.Length > 0 && string.Compare(ReportItem.DataSetName, dataSet.Name, true, CultureInfo.CurrentCulture) != 0)) // An existing dataset is already assigned
				return false;
			return true;
		}

        internal void AddDataToValues(DataObjectNavigator navigator)
        {
            ExpressionInfo dataValue;
            ExpressionInfo label;
            string dataSetName;
            // A field dropped onto the values becomes a static series at the end. Its value
            // expression, label and dataset come from the navigator, and the dataset is adopted
            // only when the chart has none.
            dataValue = ReportHelper.GetFieldValue(ReportItem, navigator, true, true, out label, out dataSetName, out _);
            AddStaticSeries(-1, label, dataValue, dataSetName);
        }

        internal void AddDataToSeries(DataObjectNavigator navigator)
        {
            string dataSetName;
            ExpressionInfo dataValue;
            // For a series, the field's expression serves as both the grouping label and the group
            // expression, under a newly generated grouping name.
            dataValue = ReportHelper.GetFieldValue(ReportItem, navigator, false, false, out _, out dataSetName, out _);
            AddDynamicSeries(-1, dataValue, GetNewSeriesGroupingName(), dataValue, dataSetName);
        }

        internal void AddDataToCategories(DataObjectNavigator navigator)
        {
            string dataSetName;
            ExpressionInfo dataValue;
            // Categories use the same rule: the field expression is both label and group
            // expression, and the grouping is appended at the end.
            dataValue = ReportHelper.GetFieldValue(ReportItem, navigator, false, false, out _, out dataSetName, out _);
            AddCategory(-1, dataValue, GetNewCategoriesGroupingName(), dataValue, dataSetName);
        }

        /// <summary>
        /// Gets the selection status for this designer
        /// </summary>
        /// <param name="isLogicalSelection">identifies if this designer is selected logically through it's parent.</param>
        internal bool GetSelectionStatus(out bool isLogicalSelection)
        {
            // Returns whether the component is selected. The out flag is true when it is also the
            // logical selection. Without a selection service, both are false.
            isLogicalSelection = false;
            if (SelectionService == null) return false;
            isLogicalSelection = (SelectionService.LogicalSelection == Component);
            return SelectionService.GetComponentSelected(Component);
        }
    }
}
