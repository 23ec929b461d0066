/*
 * Provides the design-time behaviour of a chart report item. It publishes shadow properties for
 * the property grid and builds an action list whose command handlers add, insert and delete static
 * data values, series groupings and category groupings. It switches chart type through a static
 * command-id table and opens the smart panel page held in SmartPanelTarget, which CreateWizard
 * turns into a panel. The chart data, grouping and 3D wrappers are built lazily, and a nesting
 * counter makes their getters return null while one is being built. OnComponentChanged keeps the
 * cached render component and the ChartAdornerManager in step with the model, and Initialize must
 * run first because only it creates that manager.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Microsoft.VisualStudio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;

/// <summary>
/// Kept out of the toolbox; the IWizardProvider side is CreateWizard, which builds whichever smart
/// panel SmartPanelTarget currently names.
/// </summary>
[ToolboxItem(false)]
public sealed class ChartDesigner : ReportItemDesigner, IWizardProvider
{
    /// <summary>
    /// Scope object for the lazy wrapper getters. While at least one instance is alive, ChartData,
    /// SeriesGroupings, CategoryGroupings and ThreeDProperties return null instead of building a
    /// second wrapper, so a wrapper constructor that reads those properties does not start another
    /// construction.
    /// </summary>
    private sealed class InitializingPropertiesTransaction : IDisposable
    {
        private readonly ChartDesigner chartDesigner;

        public InitializingPropertiesTransaction(ChartDesigner chartDesigner)
        {
            this.chartDesigner = chartDesigner;
            // A null designer is accepted and leaves the counter alone; Dispose makes the same
            // check, so the increment and decrement stay paired.
            if (this.chartDesigner != null)
            {
                // A counter rather than a flag, so nested scopes work: two nested scopes raise it
                // to 2, and the getters only resume building once both have been disposed.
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
    /// Action list whose private handlers are bound to command ids through UICommand attributes.
    /// The third attribute argument names the method in this class that reports each command's
    /// state.
    /// </summary>
    private sealed class ChartActionList : DesignerActionList
    {
        private readonly PageReportModel.Chart chart;
        private readonly ChartDesigner designer;

        public ChartActionList(ChartDesigner designer)
            : base(designer.Component)
        {
            this.designer = designer;
            // ReportItem casts the base report item with "as", so it is null when the component is
            // not a chart, and that case is rejected here.
            chart = designer.ReportItem;
            if (chart == null)
            {
                throw new ArgumentException("designer");
            }
        }

        /// <summary>
        /// Builds the items in a fixed order: the Appearance and Data headers, then one property
        /// item per qualifying shadow property, then the designer's general actions, and last the
        /// items InferCommandItems adds for this list.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
            actionItems.Add(new DesignerActionHeaderItem("Appearance"));
            actionItems.Add(new DesignerActionHeaderItem("Data"));
            foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
            {
                if (IsDesignerProperty(pd, typeof(PageReportModel.Chart)))
                {
                    // Descriptors declared on ChartDesigner itself, such as DisplayTypeSelector or
                    // Filters, must be read from the designer. All other descriptors are read from
                    // the chart model.
                    actionItems.Add(new DesignerActionPropertyItem(pd, pd.ComponentType == typeof(ChartDesigner) ? designer : (IComponent)designer.ReportItem));
                }
            }
            foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
            {
                actionItems.Add(item);
            }
            InferCommandItems(this, actionItems);
            return actionItems;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 306, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddData(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            // Passing -1 means append: AddStaticSeries clamps any negative position to the current
            // number of static members.
            designer.AddStaticSeries(-1);
            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 307, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddSeries(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            designer.AddDynamicSeries(-1);
            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 308, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddCategory(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            designer.AddCategory(-1);
            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 309, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnInsertData(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            // Insertion is only possible relative to a selected static series. Its index in
            // ChartData is also its index among the static members, because AddStaticSeries and
            // DeleteChartSeries always change both lists at the same position.
            if (designer.chartUI.SelectedItem is DesignChartSeries series)
            {
                var pos = designer.ChartData.IndexOf(series);
                if (pos >= 0)
                {
                    // The new value takes the selected series' index, so it goes in front of the
                    // selected series rather than after it.
                    designer.AddStaticSeries(pos);
                    return CommandStatus.NoError;
                }
            }

            return CommandStatus.CreateExecutionError("Invalid insert position");
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 310, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnInsertSeries(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            if (designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries series)
            {
                // The position is the index within the full SeriesGroupings collection. That
                // collection includes the grouping that holds static members.
                var pos = designer.GetSeriesGroupingIndex(series);
                if (pos >= 0)
                {
                    designer.AddDynamicSeries(pos);
                    return CommandStatus.NoError;
                }
            }

            return CommandStatus.CreateExecutionError("Invalid insert position");
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 311, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnInsertCategory(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            if (designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries series)
            {
                // The position is the index in the CategoryGroupings collection of the grouping
                // that owns the selected dynamic categories object.
                var pos = designer.GetCategoryGroupingIndex(series);
                if (pos >= 0)
                {
                    designer.AddCategory(pos);
                    return CommandStatus.NoError;
                }
            }

            return CommandStatus.CreateExecutionError("Invalid insert position");
        }

        /// <summary>
        /// The standard Delete command. One DesignDynamicCategoriesSeries type is used for both
        /// series and category groupings, and the two are told apart by the ICompositeProperty name
        /// "DynamicSeries" or "DynamicCategories".
        /// </summary>
        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", (int)VSConstants.VSStd97CmdID.Delete, "UpdateDeleteCommandStatus")]
        private CommandStatus OnDelete(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            if (designer.chartUI.SelectedItem is DesignChartSeries selectedChartSeries)
            {
                var pos = designer.ChartData.IndexOf(selectedChartSeries);
                // A series that is no longer in ChartData gives -1 and is reported as an error
                // without calling DeleteChartSeries.
                if (pos < 0 || !designer.DeleteChartSeries(pos))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
                }

                return CommandStatus.NoError;
            }

            if (designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries category && ((ICompositeProperty)category).Name == "DynamicSeries")
            {
                var pos = designer.GetSeriesGroupingIndex(category);
                if (pos < 0 || !designer.DeleteSeries(pos))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
                }

                return CommandStatus.NoError;
            }

            if (designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries category2 && ((ICompositeProperty)category2).Name == "DynamicCategories")
            {
                var pos = designer.GetCategoryGroupingIndex(category2);
                if (pos < 0 || !designer.DeleteCategory(pos))
                {
                    return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
                }
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Deletes a static value. An explicit position may be passed as a one-element int array;
        /// otherwise the selected series' index is used, and -1 if neither applies.
        /// </summary>
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 315, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteData(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            var pos = -1;
            // The explicit index wins even when something else is selected. For example, inArgs of
            // {0} deletes the first value whatever the selection is.
            if (inArgs is int[] args && args.Length == 1)
            {
                pos = args[0];
            }
            else if (designer.chartUI.SelectedItem is DesignChartSeries s)
            {
                pos = designer.ChartData.IndexOf(s);
            }

            if (pos < 0 || !designer.DeleteChartSeries(pos))
            {
                return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
            }

            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 316, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteSeries(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            var pos = -1;
            // Same argument rules as OnDeleteData, but the index addresses the SeriesGroupings
            // collection.
            if (inArgs is int[] args && args.Length == 1)
            {
                pos = args[0];
            }
            else if (designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries s)
            {
                pos = designer.GetSeriesGroupingIndex(s);
            }

            if (pos < 0 || !designer.DeleteSeries(pos))
            {
                return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
            }

            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 317, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteCategory(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            var pos = -1;
            // Same argument rules as OnDeleteData, but the index addresses the CategoryGroupings
            // collection.
            if (inArgs is int[] args && args.Length == 1)
            {
                pos = args[0];
            }
            else if (designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries s)
            {
                pos = designer.GetCategoryGroupingIndex(s);
            }

            if (pos < 0 || !designer.DeleteCategory(pos))
            {
                return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
            }

            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 312, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditData(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            // The page must be set before ShowUI, because showing the UI ends in CreateWizard,
            // which reads SmartPanelTarget to choose the panel.
            designer.SmartPanelTarget = SmartPanelPage.DataValues;

            DesignerActionUIService svc = null;
            if (Component != null && Component.Site != null)
            {
                svc = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
            }

            // The data adorner is taken down before the panel opens; the edit handlers for series
            // and categories skip this step.
            designer.chartUI?.RemoveDataAdorner();
            svc.ShowUI(Component);
            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 313, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditSeries(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            // Selects the series grouping page before showing the action UI. CreateWizard maps
            // that page to BuildSeriesGroupingSmartPanel.
            designer.SmartPanelTarget = SmartPanelPage.SeriesGrouping;

            DesignerActionUIService svc = null;
            if (Component != null && Component.Site != null)
            {
                svc = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
            }

            svc.ShowUI(Component);
            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 314, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditCategory(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            // Selects the category grouping page before showing the action UI. CreateWizard maps
            // that page to BuildCategoryGroupingSmartPanel.
            designer.SmartPanelTarget = SmartPanelPage.CategoryGrouping;

            DesignerActionUIService svc = null;
            if (Component != null && Component.Site != null)
            {
                svc = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
            }

            svc.ShowUI(Component);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// The thirty ids on this handler are exactly the thirty ids in typeCommandMap.
        /// PeekExecutionContext gives the CommandID that was invoked, and ChangeChartType looks up
        /// its type and subtype.
        /// </summary>
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 332, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 333, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 334, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 321, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 322, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 323, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 324, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 325, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 326, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 327, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 328, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 329, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 330, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 331, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 318, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 319, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 320, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 335, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 336, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 337, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 338, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 339, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 340, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 341, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 342, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 343, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 345, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 346, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 347, "UpdateTypeStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 365, "UpdateTypeStatus")]
        private CommandStatus OnChartType(ICollection inArgs, out ICollection outArgs)
        {
            outArgs = null;
            if (PeekExecutionContext() is not CommandID cmd)
            {
                return CommandStatus.CreateExecutionError("Unknown error");
            }

            designer.ChangeChartType(cmd);
            return CommandStatus.NoError;
        }

        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 512, "UpdateOpenChartSmartPanel")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 513, "UpdateOpenChartSmartPanel")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 514, "UpdateOpenChartSmartPanel")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 529, "UpdateOpenChartSmartPanel")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 530, "UpdateOpenChartSmartPanel")]
        private CommandStatus OnOpenChartSmartPanel(ICollection inArgs, out ICollection outArgs)
        {
            // The invoked command picks the page: 512 Appearance, 513 Data, 514 Legend, 529 X axis
            // labels and 530 Y axis labels. The target is set before ShowUI so CreateWizard builds
            // that page.
            var cmd = PeekExecutionContext() as CommandID;
            outArgs = null;
            if (cmd.ID == 512)
            {
                designer.SmartPanelTarget = SmartPanelPage.Appearance;
            }

            if (cmd.ID == 513)
            {
                designer.SmartPanelTarget = SmartPanelPage.Data;
            }

            if (cmd.ID == 514)
            {
                designer.SmartPanelTarget = SmartPanelPage.Legend;
            }

            if (cmd.ID == 529)
            {
                designer.SmartPanelTarget = SmartPanelPage.AxisXLabel;
            }

            if (cmd.ID == 530)
            {
                designer.SmartPanelTarget = SmartPanelPage.AxisYLabel;
            }

            // The action UI is only shown when the component is sited. Without a site, only
            // SmartPanelTarget changes.
            if (Component != null && Component.Site != null)
            {
                var svc = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
                svc.ShowUI(Component);
            }

            return CommandStatus.NoError;
        }

        [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", (int)VSConstants.VSStd97CmdID.PropSheetOrProperties, "UpdatePropertiesStatus")]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463)]
        [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61477)]
        private CommandStatus OnPropSheetOrProperties(ICollection inArgs, out ICollection outArgs)
        {
            // Three commands share this handler. The properties command opens the page for the
            // chart part active in the adorner manager, 61463 opens Filters, and 61477 opens the
            // custom palette colours page.
            var cmd = PeekExecutionContext() as CommandID;
            outArgs = null;
            if (cmd.ID == (int)VSConstants.VSStd97CmdID.PropSheetOrProperties)
            {
                // When no part is active, GetSmartPanelFromPartType returns HomePage, which
                // CreateWizard turns into the main panel.
                designer.SmartPanelTarget = GetSmartPanelFromPartType(designer.chartUI.ActivePartType);
            }
            else if (cmd.ID == 61463)
            {
                designer.SmartPanelTarget = SmartPanelPage.Filters;
            }
            else if (cmd.ID == 61477)
            {
                designer.SmartPanelTarget = SmartPanelPage.CustomPaletteColors;
            }

            if (Component != null && Component.Site != null)
            {
                var svc = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
                svc.ShowUI(Component);
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Maps an adorner part to its smart panel page. Any part not listed, including
        /// AllAdornments, gives HomePage, and IsPartSelected treats HomePage as "no part selected".
        /// </summary>
        internal static SmartPanelPage GetSmartPanelFromPartType(ChartAdornerManager.ChartParts partType)
        {
            switch (partType)
            {
                case ChartAdornerManager.ChartParts.ChartTitle:
                    return SmartPanelPage.Title;
                case ChartAdornerManager.ChartParts.ChartLegend:
                    return SmartPanelPage.Legend;
                case ChartAdornerManager.ChartParts.AxisXLine:
                    return SmartPanelPage.AxisXLine;
                case ChartAdornerManager.ChartParts.AxisXTitle:
                    return SmartPanelPage.AxisXTitle;
                case ChartAdornerManager.ChartParts.AxisXLabel:
                    return SmartPanelPage.AxisXLabel;
                case ChartAdornerManager.ChartParts.AxisYLine:
                    return SmartPanelPage.AxisYLine;
                case ChartAdornerManager.ChartParts.AxisYLabel:
                    return SmartPanelPage.AxisYLabel;
                case ChartAdornerManager.ChartParts.AxisYTitle:
                    return SmartPanelPage.AxisYTitle;
                case ChartAdornerManager.ChartParts.ReferenceLine:
                    return SmartPanelPage.ReferenceLine;
                case ChartAdornerManager.ChartParts.PlotArea:
                    return SmartPanelPage.PlotArea;
                default:
                    break;
            }

            return SmartPanelPage.HomePage;
        }

        private CommandState UpdateDeleteCommandStatus(int commandId)
        {
            // The command applies to a static series as well as to a dynamic series or category
            // grouping, matching the three branches of OnDelete.
            bool enabled = designer.chartUI.SelectedItem is DesignChartSeries ||
                           designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries;

            // The first argument follows whether data adorners are shown, the second whether a
            // deletable item is selected, and the third is always false.
            return new CommandState(designer.chartUI.DataAdornersVisible, enabled, false);
        }

        private CommandState UpdatePropertiesStatus(int commandId)
        {
            // The first argument is true only when a chart part maps to a page other than
            // HomePage; the second is false while the chart type selector is showing.
            return new CommandState(designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
        }

        private CommandState UpdateOpenChartSmartPanel(int commandId)
        {
            // The mirror of UpdatePropertiesStatus: the first argument is true only when no chart
            // part is selected.
            return new CommandState(!designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
        }

        /// <summary>
        /// The first switch finds out whether the selection suits the command's group:
        /// 306/309/312/315 need a static series, 307/310/313/316 a dynamic series grouping, and
        /// 308/311/314/317 a category grouping.
        /// </summary>
        private CommandState UpdateSelectedItemCommandStatus(int commandId)
        {
            bool hasRequiredItem = false;
            switch (commandId)
            {
                case 306:
                case 309:
                case 312:
                case 315:
                    hasRequiredItem = designer.chartUI.SelectedItem is DesignChartSeries;
                    break;
                case 307:
                case 310:
                case 313:
                case 316:
                    var dynSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                    hasRequiredItem = dynSeries != null && ((ICompositeProperty)dynSeries).Name == "DynamicSeries";
                    break;
                case 308:
                case 311:
                case 314:
                case 317:
                    dynSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
                    hasRequiredItem = dynSeries != null && ((ICompositeProperty)dynSeries).Name == "DynamicCategories";
                    break;
            }

            bool enabled = true;
            bool visible = true;
            // Add commands (306-308) get !hasRequiredItem as the first argument, insert commands
            // (309-311) get hasRequiredItem, and edit and delete commands keep true there and put
            // hasRequiredItem second. With a static series selected, 306 gets false first, 309
            // gets true first, and 312 gets true second.
            switch (commandId)
            {
                case 306:
                case 307:
                case 308:
                    enabled = !hasRequiredItem;
                    break;
                case 309:
                case 310:
                case 311:
                    enabled = hasRequiredItem;
                    break;
                default:
                    visible = hasRequiredItem;
                    break;
            }

            return new CommandState(enabled, visible, false);
        }

        private CommandState UpdateTypeStatus(int commandId)
        {
            bool isChecked = false;
            // The CommandID is rebuilt from the id alone; GetChartTypeFromCommand compares ids
            // only, so the group does not affect the lookup.
            if (GetChartTypeFromCommand(new CommandID(UIContexts.ReportsUICommandsGroup, commandId), out ChartType type, out ChartSubtype subType) &&
                designer.ReportItem.Type == type && designer.ReportItem.Subtype == subType)
            {
                isChecked = true;
            }

            return new CommandState(true, true, isChecked);
        }
    }

    /// <summary>
    /// Pages the smart panel can open on. HomePage also serves as the "no chart part selected"
    /// value in IsPartSelected.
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
        ReferenceLine,
    }

    /// <summary>
    /// Cached render component built on demand by DesignTimeChart. Setting it to null makes the
    /// next access build a fresh one.
    /// </summary>
    private ChartRenderComponent _designTimeChart;
    /// <summary>
    /// Set only while SetChartType changes Type, so OnComponentChanged does not sync series to a
    /// type that is paired with the old subtype.
    /// </summary>
    private bool _suppressSync;
    /// <summary>
    /// Page that CreateWizard builds next. The command handlers and verbs write it before they show
    /// the action UI.
    /// </summary>
    private SmartPanelPage _smartPanelTarget;
    private bool isDisposed;
    /// <summary>
    /// Nesting depth of open InitializingPropertiesTransaction scopes; IsInitializingProperties is
    /// true while it is above zero.
    /// </summary>
    private int initializingPropertiesLevel;
    /// <summary>
    /// Created in Initialize. Most handlers and overrides dereference it, so they assume Initialize
    /// has already run.
    /// </summary>
    private ChartAdornerManager chartUI;
    /// <summary>
    /// Suffix for default static value labels: the first is "Value1", the next "Value2", and so on.
    /// It only rises, so numbers are not reused after a delete.
    /// </summary>
    private int nextDataLabel;
    /// <summary>
    /// Formats a grouping name from the chart name and a counter; a chart named Chart1 gives
    /// "Chart1_CategoryGroup1", "Chart1_CategoryGroup2" and so on.
    /// </summary>
    private const string CategoryNameFormat = "{0}_CategoryGroup{1}";
    private const string SeriesNameFormat = "{0}_SeriesGroup{1}";

    /// <summary>
    /// Style properties the chart exposes through StyleProperties. The same static array is
    /// returned on every call.
    /// </summary>
    private static readonly Styles[] StylesArray = new Styles[]
    {
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth,
            Styles.BackgroundColor,
            Styles.BackgroundGradientType,
            Styles.BackgroundGradientEndColor,
            Styles.Color,
            Styles.Font,
            Styles.Format,
            Styles.Padding,
            Styles.TextAlign,
            Styles.TextDecoration,
            Styles.VerticalAlign,
            Styles.Direction,
            Styles.WritingMode,
            Styles.Language,
            Styles.UnicodeBiDi,
            Styles.Calendar,
            Styles.NumeralLanguage,
            Styles.NumeralVariant,
    };

    /// <summary>
    /// One row of the command map: the menu command id for a ChartType and ChartSubtype pair.
    /// </summary>
    private readonly struct ChartTypeCommand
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

    internal ChartRenderComponent DesignTimeChart
    {
        get
        {
            // Built on first use from the current ReportItem, the component's site and the
            // expression evaluator service found on that site. This needs a sited component.
            if (_designTimeChart == null)
            {
                var chartRenderer = Component.Site.GetService<IExpressionEvaluatorService>();
                _designTimeChart = new ChartRenderComponent(ReportItem, Component.Site, chartRenderer);
            }

            return _designTimeChart;
        }
    }

    /// <summary>
    /// This field holds the data for chart data.
    /// </summary>
    private DesignChartData chartData;

    /// <summary>
    /// This field holds the data for series groupings
    /// </summary>
    private DesignSeriesGroupings seriesGroupings;

    /// <summary>
    /// This field holds the data for category groupings.
    /// </summary>
    private DesignCategoryGroupings categoryGroupings;

    /// <summary>
    /// This field holds the data for 3-dimensional properties.
    /// </summary>
    private DesignThreeDProperties designThreeDProperties;

    /// <summary>
    /// This indicates which chart element the user has last clicked on and
    /// is displayed on the smart panel.
    /// </summary>
    internal SmartPanelPage SmartPanelTarget
    {
        get
        {
            return _smartPanelTarget;
        }
        set
        {
            _smartPanelTarget = value;
        }
    }
    /// <summary>
    /// Builds the panel for SmartPanelTarget. Several pages share one builder: PlotArea, Title and
    /// Appearance use the appearance panel; the X axis pages share the X axis panel; the Y axis
    /// pages and ReferenceLine share the Y axis panel. HomePage and any other value get the main
    /// panel.
    /// </summary>
    public IWizardNavigator CreateWizard()
    {
        switch (SmartPanelTarget)
        {
            case SmartPanelPage.Legend:
                return SmartPanel.ChartSmartPanelBuilder.BuildLegendChildSmartPanel(this);
            case SmartPanelPage.Data:
                return SmartPanel.ChartSmartPanelBuilder.BuildDataChildSmartPanel(this);
            case SmartPanelPage.PlotArea:
            case SmartPanelPage.Title:
            case SmartPanelPage.Appearance:
                return SmartPanel.ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(this);
            case SmartPanelPage.SeriesGrouping:
                return SmartPanel.ChartSmartPanelBuilder.BuildSeriesGroupingSmartPanel(this);
            case SmartPanelPage.CategoryGrouping:
                return SmartPanel.ChartSmartPanelBuilder.BuildCategoryGroupingSmartPanel(this);
            case SmartPanelPage.DataValues:
                return SmartPanel.ChartSmartPanelBuilder.BuildDataValuesSmartPanel(this);
            case SmartPanelPage.Filters:
                return SmartPanel.ChartSmartPanelBuilder.BuildFiltersSmartPanel(this);
            case SmartPanelPage.CustomPaletteColors:
                return SmartPanel.ChartSmartPanelBuilder.BuildCustomPaletteColorsPanel(this);
            case SmartPanelPage.AxisXLine:
            case SmartPanelPage.AxisXLabel:
            case SmartPanelPage.AxisXTitle:
                return SmartPanel.ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this);
            case SmartPanelPage.AxisYLine:
            case SmartPanelPage.AxisYLabel:
            case SmartPanelPage.AxisYTitle:
            case SmartPanelPage.ReferenceLine:
                return SmartPanel.ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this);
            default:
                return SmartPanel.ChartSmartPanelBuilder.BuildMainSmartPanel(this);
        }
    }
    public override void CopyReportItemProperties(ReportItem fromItem)
    {
        PageReportModel.Chart fromChart = fromItem as PageReportModel.Chart;
        if (ReportItem != null)
        {
        }
    }
    internal PageReportModel.Chart ReportItem
    {
        get
        {
            // Null whenever the base report item is not a chart; ChartActionList's constructor
            // relies on this to reject such designers.
            return base.ReportItem as PageReportModel.Chart;
        }
    }
    public override Glyph ControlGlyph
    {
        get
        {
            // Before Initialize has created the adorner manager there is no glyph, so null is
            // returned.
            if (chartUI == null)
            {
                return null;
            }

            return chartUI.ControlGlyph;
        }
    }

    #region Component Overrides
    /// <summary>
    /// Runs once per type, so the command map is shared by all designer instances. Every id and
    /// every type/subtype pair in it is unique, so a lookup in either direction finds at most one
    /// entry.
    /// </summary>
    static ChartDesigner()
    {
        //Create the command map
        // The command map maps command ids to ChartType and ChartSubtype combinations
        typeCommandMap = new ChartTypeCommand[]
        {
            new ChartTypeCommand(ChartType.Area, ChartSubtype.Plain, 332),
            new ChartTypeCommand(ChartType.Area, ChartSubtype.Stacked, 333),
            new ChartTypeCommand(ChartType.Area, ChartSubtype.PercentStacked, 334),
            new ChartTypeCommand(ChartType.Bar, ChartSubtype.Plain, 321),
            new ChartTypeCommand(ChartType.Bar, ChartSubtype.Stacked, 322),
            new ChartTypeCommand(ChartType.Bar, ChartSubtype.PercentStacked, 323),
            new ChartTypeCommand(ChartType.DotPlot, ChartSubtype.Plain, 365),
            new ChartTypeCommand(ChartType.Bubble, ChartSubtype.Plain, 331),
            new ChartTypeCommand(ChartType.Column, ChartSubtype.Plain, 318),
            new ChartTypeCommand(ChartType.Column, ChartSubtype.Stacked, 319),
            new ChartTypeCommand(ChartType.Column, ChartSubtype.PercentStacked, 320),
            new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Plain, 335),
            new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Exploded, 336),
            new ChartTypeCommand(ChartType.Funnel, ChartSubtype.Plain, 340),
            new ChartTypeCommand(ChartType.Gantt, ChartSubtype.Plain, 347),
            new ChartTypeCommand(ChartType.Kagi, ChartSubtype.Plain, 343),
            new ChartTypeCommand(ChartType.Line, ChartSubtype.Plain, 324),
            new ChartTypeCommand(ChartType.Line, ChartSubtype.Smooth, 325),
            new ChartTypeCommand(ChartType.Pie, ChartSubtype.Plain, 326),
            new ChartTypeCommand(ChartType.Pie, ChartSubtype.Exploded, 327),
            new ChartTypeCommand(ChartType.PointAndFigure, ChartSubtype.Plain, 346),
            new ChartTypeCommand(ChartType.Pyramid, ChartSubtype.Plain, 341),
            new ChartTypeCommand(ChartType.Renko, ChartSubtype.Plain, 345),
            new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Plain, 328),
            new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Line, 329),
            new ChartTypeCommand(ChartType.Scatter, ChartSubtype.SmoothLine, 330),
            new ChartTypeCommand(ChartType.Stock, ChartSubtype.HighLowClose, 337),
            new ChartTypeCommand(ChartType.Stock, ChartSubtype.OpenHighLowClose, 338),
            new ChartTypeCommand(ChartType.Stock, ChartSubtype.Candlestick, 339),
            new ChartTypeCommand(ChartType.ThreeLineBreak, ChartSubtype.Plain, 342)
        };

        // The preferred default size is registered only when the global DesignerCultureService is
        // present; otherwise the static constructor just builds the map.
        if (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService designerCultureService)
        {
            designerCultureService.AddPreferableComponentSize(typeof(ChartDesigner), new DesignSize(designerCultureService.ChartDefaultWidth, designerCultureService.ChartDefaultHeight));
        }
    }

    /// <summary>
    /// Reacts to model changes on this chart or on a style designer for it. It rebuilds part
    /// glyphs, syncs series types and refreshes the cached render component, then always hands off
    /// to the adorner manager and the base class.
    /// </summary>
    protected override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
    {
        if (e != null)
        {
            if (e.Component == Component || IsComponentStyleDesigner(e.Component))
            {
                if (e.Member != null)
                {
                    // A rename or a change to the value axes changes which parts can be selected,
                    // so their glyphs are rebuilt.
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
                            // Syncing is skipped during undo, where series types are restored
                            // together with the chart type, and while SetChartType is changing
                            // Type before Subtype.
                            if (!UndoService.UndoInProgress && !_suppressSync)
                            {
                                SyncChartAndSeriesType();
                            }
                        }
                    }
                    // A null member means the change could be anything, so the chart data wrappers
                    // are destroyed and ChartData rebuilds them on next access.
                    if (e.Member == null || e.Member.Name == "ChartData")
                    {
                        DestroyChartData();
                    }
                    // If the cached component draws a different chart object than the current
                    // ReportItem, it is dropped and DesignTimeChart builds a new one.
                    if ((object)_designTimeChart.ChartDefinition != ReportItem)
                    {
                        // design time chart is corrupt - just start from scratch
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

        // Only changes to this chart are forwarded to the adorner manager; changes to its style
        // designers are not.
        if (Component == e.Component)
        {
            chartUI.OnComponentChanged(sender, e);
        }

        // Every change marks glyph bounds for recomputation, since any edit can move or resize
        // parts.
        chartUI.UpdateGlypsBounds = true;

        base.OnComponentChanged(sender, e);
        // When data adorners are shown they are redrawn after the base class has handled the
        // change.
        if (chartUI.DataAdornersVisible)
        {
            chartUI.InvalidateChart(ChartAdornerManager.ChartParts.AllAdornments);
        }
    }

    /// <summary>
    /// Brings each chart series to the chart's own Type and Subtype. For example, after switching
    /// the chart from Line/Plain to Column/Stacked, every Line series becomes Column/Stacked.
    /// </summary>
    private void SyncChartAndSeriesType()
    {
        // chart Type/Subtype has changed, find the series that differ and update them correspondingly
        var chart = _designTimeChart.ChartDefinition;
        // ToArray takes a snapshot before any series is changed. If none differ, the method
        // returns without opening an empty transaction.
        var oldSeriesTypes = chart.ChartData.Where(a => a.Type != chart.Type || a.Subtype != chart.Subtype).ToArray();
        if (!oldSeriesTypes.Any())
        {
            return;
        }

        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            foreach (var s in oldSeriesTypes)
            {
                s.Type = chart.Type;
                s.Subtype = chart.Subtype;
                // For a type that cannot be mixed, the series is moved to the first value axis;
                // FirstOrDefault gives null when the chart has no value axes.
                if (!s.Type.IsMixable())
                {
                    // reset axis name for global types to keep state consistent
                    s.ValueAxisName = chart.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault();
                }
            }
        }
        finally
        {
            // The transaction ends in finally, so an exception part way through the loop still
            // closes it.
            EndTransaction();
        }
    }
    protected override void OnScaleChanged(object sender, System.EventArgs e)
    {
        // A zoom change moves every glyph, so their bounds are flagged for recomputation before
        // the base class handles the scale.
        chartUI.UpdateGlypsBounds = true;
        base.OnScaleChanged(sender, e);
    }
    protected override void OnSizeChanged(System.EventArgs e)
    {
        // Only an existing render component needs invalidating; one built later already uses the
        // new size.
        if (_designTimeChart != null)
        {
            _designTimeChart.Invalidate();
        }

        base.OnSizeChanged(e);
    }
    /// <summary>
    /// Fills a new chart with defaults: a centred title, a column legend on the right, captioned
    /// visible axes, a transparent plot area and 3D settings that are switched off. It then empties
    /// ChartData and shows the chart type selector.
    /// </summary>
    public override void InitializeComponentDefaults()
    {
        base.InitializeComponentDefaults();

        ReportItem.Title = new PageReportModel.Title();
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
        // The selector flag is set both in the model and on the adorner manager, so the model and
        // the canvas agree. chartUI exists only after Initialize.
        DisplayTypeSelector = true;
        chartUI.ShowChartTypeSelector = true;

        // The default title, legend and axes add selectable parts, so the glyphs are rebuilt last.
        chartUI.CreateSelectablePartsGlyphs();
    }
    #endregion Component Overrides
    #region Designer Methods and Constructor

    /// <summary>
    /// Verb sets chosen by Verbs: the first is used when a chart part is selected, the second when
    /// the whole chart is selected.
    /// </summary>
    private readonly DesignerVerbCollection _chartPartVerbs = new();
    private readonly DesignerVerbCollection _chartVerbs = new();

    public ChartDesigner()
    {
        nextDataLabel = 1;
    }

    public override void Initialize(IComponent component)
    {
        // The base call must come first: it sets Component and Site, which the lines below read.
        base.Initialize(component);
        AccessibleName = component.Site.Name;
        // Registers the shadow properties that GetSortedActionItems and SetChartType later look up
        // by name.
        AddShadowProxies(component);

        var datasets = new DatasetParametersDesigner<PageReportModel.Chart>(ReportItem);
        GrabProperties(datasets);

        // The action list is created before the adorner manager. Its handlers only touch
        // designer.chartUI when a command runs, after Initialize has finished.
        ActionLists.Add(new ChartActionList(this));

        IDesignerHost dh = GetService(typeof(IDesignerHost)) as IDesignerHost;
        chartUI = new ChartAdornerManager(this, dh);
        // Any cached render component is dropped, so DesignTimeChart builds one for the newly
        // attached chart.
        _designTimeChart = null;

        CreateVerbs();
    }
    /// <summary>
    /// Creates the verbs once. The part verb opens the panel for the selected part, and each
    /// whole-chart verb first sets its page and then opens the panel.
    /// </summary>
    private void CreateVerbs()
    {
        DesignerVerb openVerb = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, (_, _) => OpenSmartPanel());
        DesignerVerb appearanceVerb = new DesignerVerb(CommonResources.ChartAppearanceLinkText, (_, _) =>
        {
            SmartPanelTarget = SmartPanelPage.Appearance;
            OpenSmartPanel();
        });
        DesignerVerb dataVerb = new DesignerVerb(CommonResources.ChartDataLinkText, (_, _) =>
        {
            SmartPanelTarget = SmartPanelPage.Data;
            OpenSmartPanel();
        });
        DesignerVerb legendVerb = new DesignerVerb(CommonResources.ChartLegendLinkText, (_, _) =>
        {
            SmartPanelTarget = SmartPanelPage.Legend;
            OpenSmartPanel();
        });
        DesignerVerb xAxisVerb = new DesignerVerb(CommonResources.ChartXAxisLinkText, (_, _) =>
        {
            SmartPanelTarget = SmartPanelPage.AxisXLabel;
            OpenSmartPanel();
        });
        DesignerVerb yAxisVerb = new DesignerVerb(CommonResources.ChartYAxisLinkText, (_, _) =>
        {
            SmartPanelTarget = SmartPanelPage.AxisYLabel;
            OpenSmartPanel();
        });

        _chartPartVerbs.AddRange(new[] { openVerb });

        _chartVerbs.AddRange(new[] { appearanceVerb, dataVerb, legendVerb, xAxisVerb, yAxisVerb });
    }

    /// <summary>
    /// True when the adorner manager's active part maps to a real page, that is, anything other
    /// than HomePage.
    /// </summary>
    internal bool IsPartSelected => ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType) != SmartPanelPage.HomePage;

    /// <summary>
    /// Free the resources
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // Repeated calls return at once, so chartUI is disposed and the wrappers are destroyed at
        // most once.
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

                // The wrapper components are destroyed through the designer host before the render
                // component is reset.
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
            // The base class is always disposed, even if releasing the chart resources throws.
            base.Dispose(disposing);
        }
    }
    #endregion
    #region IDataRegionDesigner Members

    public override Styles[] StyleProperties
    {
        get
        {
            return StylesArray;
        }
    }

    /// <summary>
    /// Hidden from the grid but registered as a shadow property. SetChartType clears it through
    /// ShadowProperties["DisplayTypeSelector"] once a type has been picked.
    /// </summary>
    [ShadowProperty("DisplayTypeSelector", "DisplayTypeSelector")]
    [Browsable(false)]
    private bool DisplayTypeSelector
    {
        get
        {
            return ReportItem.DisplayTypeSelector();
        }
        set
        {
            ReportItem.SetTypeSelectorVisibility(value);
        }
    }

    /// <summary>
    /// Exposes the chart's accessible description on the designer under the Misc category.
    /// </summary>
    [ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription")]
    [Category("Misc")]
    internal ExpressionInfo AccessibleInfo
    {
        get
        {
            return ReportItem.AccessibleDescription;
        }
        set
        {
            ReportItem.AccessibleDescription = value;
        }
    }

    [ShadowProperty("PropertyChartData", "PropertyChartDataDescription")]
    [Category("Data")]
    [Browsable(false)]
    private DesignChartData ChartData
    {
        get
        {
            // While a wrapper is being built, this returns null instead of starting a nested
            // build.
            if (IsInitializingProperties)
            {
                return null;
            }

            if (chartData == null)
            {
                // The scope stays open only while the wrapper is constructed, so reads made from
                // inside its constructor see null.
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
            // Same lazy pattern as ChartData: null while any wrapper is being built, otherwise
            // built once and cached.
            if (IsInitializingProperties)
            {
                return null;
            }

            if (seriesGroupings == null)
            {
                using (BeginInitializingProperties())
                {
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
            // Same lazy pattern as ChartData, for the category groupings wrapper.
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
            // Same lazy pattern, but the 3D wrapper is built from the chart model, not from the
            // designer.
            if (IsInitializingProperties)
            {
                return null;
            }

            if (designThreeDProperties == null)
            {
                using (BeginInitializingProperties())
                {
                    designThreeDProperties = new DesignThreeDProperties(ReportItem);
                }
            }

            return designThreeDProperties;
        }
    }

    /// <summary>
    /// The palette name is stored on the chart model. The grid edits it with
    /// ChartPaletteUiTypeEditor and converts it with ChartPaletteTypeConverter.
    /// </summary>
    [Category("Appearance")]
    [ShadowProperty("PropertyChartPalette", "PropertyChartPaletteDescription")]
    [Editor(typeof(ChartPaletteUiTypeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(ChartPaletteTypeConverter))]
    [ForceConvert(true)]
    internal string Palette
    {
        get
        {
            return ReportItem.ChartPalette;
        }
        set
        {
            ReportItem.ChartPalette = value;
        }
    }
    #endregion
    #region Methods

    private void AddShadowProxies(IComponent component)
    {
        // A new chart instance serves only as the template from which each AddProperty call reads
        // the member picked by its lambda.
        var chart = new PageReportModel.Chart();

        // Filters starts as a list built from the template chart's filters and is then edited
        // through the designer's own Filters property.
        Filters = chart.Filters.ToList();

        this.AddProperty(chart, c => c.Title,
            Categories.Appearance, BrowsableAttribute.No,
            new DescriptionAttribute(DdrResources.PropertyChartTitleDescription), new DisplayNameAttribute(DdrResources.PropertyChartTitle));

        this.AddProperty(chart, c => c.CategoryAxis,
            Categories.Appearance, BrowsableAttribute.No,
            new DescriptionAttribute(CommonResources.PropertyXAxisDescription), new DisplayNameAttribute(CommonResources.PropertyXAxis));

        this.AddProperty(chart, c => c.ValueAxis,
            Categories.Appearance, BrowsableAttribute.No,
            new DescriptionAttribute(CommonResources.PropertyYAxisDescription), new DisplayNameAttribute(CommonResources.PropertyYAxis));

        this.AddProperty(chart, c => c.PlotArea,
            Categories.Appearance, BrowsableAttribute.No,
            new DescriptionAttribute(CommonResources.PropertyPlotAreaDescription), new DisplayNameAttribute(CommonResources.PropertyPlotArea));

        this.AddProperty(chart, c => c.Legend,
            Categories.Data, BrowsableAttribute.No,
            new DescriptionAttribute(CommonResources.PropertyLegendDescription), new DisplayNameAttribute(CommonResources.PropertyLegend));

        this.AddProperty(chart, c => c.Type, true,
            Categories.Appearance,
            new DescriptionAttribute(CommonResources.PropertyChartTypeDescription), new DisplayNameAttribute(CommonResources.PropertyChartType), new TypeConverterAttribute(typeof(ResourceEnumConverter)));

        this.AddProperty(chart, c => c.Subtype, true,
            Categories.Appearance,
            new DescriptionAttribute(CommonResources.PropertyChartSubtypeDescription), new DisplayNameAttribute(CommonResources.PropertyChartSubtype), new TypeConverterAttribute(typeof(ResourceEnumConverter)));

        this.AddProperty(chart, c => c.ChartCustomPaletteColors,
            Categories.Appearance,
            new DescriptionAttribute(CommonResources.PropertyChartCustomPaletteColorsDescription), new DisplayNameAttribute(CommonResources.PropertyChartCustomPaletteColors));

        this.AddProperty(chart, c => c.PointWidth,
            Categories.Appearance,
            new DescriptionAttribute(CommonResources.PropertyPointWidthDescription), new DisplayNameAttribute(CommonResources.PropertyPointWidth));

        this.AddProperty(chart, c => c.DataSetName,
            Categories.Data,
            new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataSetName));

        this.AddProperty(chart, c => c.NoRows,
            Categories.Data,
            new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));

        // Unlike the others, this property is registered on the designer, so GetSortedActionItems
        // binds it to the designer and not to the chart.
        this.AddProperty<ChartDesigner, List<Filter>>(this, x => x.Filters,
            Categories.Data, new EditorAttribute(typeof(Tools.SmartPanelUITypeEditors.FiltersUiTypeEditor<ReportItem>), typeof(UITypeEditor)),
            new DescriptionAttribute(CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(CommonResources.PropertyFilters));

        // Page-break-at-start and page-break-at-end are offered only for reports that are not
        // dashboards.
        if (!ReportDesignHelpers.IsDashboardReport(component))
        {
            this.AddProperty(chart, c => c.PageBreakAtStart,
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartStartDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));

            this.AddProperty(chart, c => c.PageBreakAtEnd,
                Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartEndDescription), new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));
        }

        this.AddProperty(chart, c => c.NewPage,
            Categories.Layout, new DefaultValueAttribute(StartNewPage.Next),
            new DisplayNameAttribute(DdrResources.PropertyNewPage), new DescriptionAttribute(DdrResources.PropertyNewPageDescription));
        // Registered but not browsable; OnComponentChanged reacts to changes named ChartValueAxes
        // by rebuilding the part glyphs.
        this.AddProperty(chart, c => c.ChartValueAxes, new BrowsableAttribute(false));
    }

    /// <summary>
    /// This field holds the data for chart custom name filters.
    /// </summary>
    public List<Filter> Filters { get; private set; }

    private bool IsInitializingProperties { get { return initializingPropertiesLevel > 0; } }

    /// <summary>
    /// Use with "using", so the counter drops again when the scope ends, even if construction
    /// throws.
    /// </summary>
    private IDisposable BeginInitializingProperties()
    {
        return new InitializingPropertiesTransaction(this);
    }

    private bool SeriesGroupingNameExixts(SeriesGroupingCollection chartSeriesGroups, int maxID)
    {
        // Builds the candidate name and compares it with each existing dynamic series grouping
        // name, ignoring case, so "chart1_seriesgroup1" counts as taken.
        var SeriesGroupingName = string.Format(SeriesNameFormat, ReportItem.Name, maxID);
        foreach (SeriesGrouping existingSeriesGroup in chartSeriesGroups)
        {
            if (string.Compare(existingSeriesGroup.DynamicSeries.Grouping.Name, SeriesGroupingName, true) == 0)
            {
                return true;
            }
        }

        return false;
    }

    private bool CategoryGroupingNameExists(CategoryGroupingCollection chartCategoryGroups, int maxID)
    {
        // Same check as SeriesGroupingNameExixts, against the category groupings.
        var categoryGroupingName = string.Format(CategoryNameFormat, ReportItem.Name, maxID);
        foreach (CategoryGrouping categoryGrouping in chartCategoryGroups)
        {
            var c = categoryGrouping.DynamicCategories.Grouping.Name;
            if (string.Compare(categoryGroupingName, c, true) == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Generate a new name for the SeriesGrouping
    /// to make sure the generated name is unique we will iterate throug the list of existing names
    /// trying to find if there a name alredy does not exist
    /// we with keep searching for a unique name until we find it.
    /// </summary>
    /// <returns>unique name</returns>
    public string GetNewSeriesGroupingName()
    {
        // Tries 1, 2, 3 and so on until a name is free. With Chart1_SeriesGroup1 and
        // Chart1_SeriesGroup3 present, it returns Chart1_SeriesGroup2.
        var maxId = 1;
        while (SeriesGroupingNameExixts(ReportItem.SeriesGroupings, maxId))
        {
            maxId++;
        }

        return string.Format(SeriesNameFormat, ReportItem.Name, maxId);
    }

    /// <summary>
    /// Generate a new name for the CategoryGrouping
    /// to make sure the generated name is unique we will iterate throug the list of existing names
    /// trying to find if there a name alredy does not exist
    /// we with keep searching for a unique name until we find it.
    /// </summary>
    /// <returns>unique name</returns>
    public string GetNewCategoriesGroupingName()
    {
        // Same probe for category groupings: the lowest free counter, starting at 1, is used.
        var maxId = 1;
        while (CategoryGroupingNameExists(ReportItem.CategoryGroupings, maxId))
        {
            maxId++;
        }

        return string.Format(CategoryNameFormat, ReportItem.Name, maxId);
    }

    /// <summary>
    /// This method adds a static series to the chart.
    ///
    /// <param name="pos">the postion where to add the value</param>
    /// </summary>
    private void AddStaticSeries(int pos)
    {
        // Default value: label "Value" plus the next counter, an empty expression, and an empty
        // dataset name, so the chart's DataSetName stays as it is.
        AddStaticSeries(pos, ExpressionInfo.FromString(string.Format("Value{0}", nextDataLabel++)), ExpressionInfo.FromString(string.Empty), string.Empty);
    }

    private void AddStaticSeries(int pos, ExpressionInfo label, ExpressionInfo expression, string dataset)
    {
        // Adding the static member and the matching chart series is one transaction, so the two
        // lists are changed and undone together.
        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            // A dataset is adopted only by a chart that has none yet; an already bound chart keeps
            // its DataSetName.
            if (ReportItem.DataSetName.Length == 0 && dataset.Length > 0)
            {
                ReportItem.DataSetName = dataset;
            }

            //Find the grouping object
            var designSeriesGroupings = SeriesGroupings;
            DesignSeriesGrouping designSeriesGrouping = null;
            // The loop keeps the last grouping that has static members, which is the same one
            // DeleteChartSeries finds.
            foreach (DesignSeriesGrouping dsg in designSeriesGroupings)
            {
                if (dsg.StaticSeries != null && dsg.StaticSeries.Count > 0)
                {
                    designSeriesGrouping = dsg;
                }
            }

            //Reference the static member
            var staticMember = new StaticMember();
            staticMember.Label = label;

            //Do we have to add it to the dynamic series?,
            //or maybe an existing static series that has static members
            //Try to find out first
            if (designSeriesGrouping == null)
            {
                //Aparently it does not exist, go ahead and create the static series
                var seriesGrouping = new SeriesGrouping() { };
                // With no static grouping yet, an empty SeriesGrouping is added and its wrapper is
                // taken by index, so the first value goes into this new grouping.
                var seriesGroupingPos = designSeriesGroupings.Add(seriesGrouping);
                designSeriesGrouping = designSeriesGroupings[seriesGroupingPos];
            }

            // Out-of-range positions append: with three static members, pos -1 or pos 7 becomes 3.
            if (pos < 0 || pos > designSeriesGrouping.StaticSeries.Count)
            {
                pos = designSeriesGrouping.StaticSeries.Count;
            }

            // The member is inserted here and the new chart series below at the same pos, so the
            // i-th static member always pairs with the i-th ChartData entry.
            designSeriesGrouping.StaticSeries.Insert(pos, staticMember);

            //Find the common data structure
            var chartData = ChartData;

            //add a single value to this category
            var dataValue = new DataValue();
            // Each new series holds one data point with one value, the given expression.
            dataValue.Value = expression;
            var dataPoint = new DataPoint();
            dataPoint.DataValues.Add(dataValue);

            // The series copies the chart's current type and subtype and uses the first value
            // axis, or null when there is none.
            var newSeries = new ChartSeries()
            {
                Type = ReportItem.Type,
                Subtype = ReportItem.Subtype,
                ValueAxisName = ReportItem.ChartValueAxes.Select(cp => cp.Axis.Name).FirstOrDefault()
            };
            newSeries.DataPoints.Add(dataPoint);

            chartData.Insert(pos, newSeries);
        }
        finally
        {
            EndTransaction();
        }
    }

    /// <summary>
    /// This method adds a category grouping to the chart.
    ///
    /// <param name="pos">the postion where to add the value</param>
    /// </summary>
    private void AddCategory(int pos)
    {
        // Default category: empty label, a fresh unique grouping name and a placeholder group
        // expression, with no dataset.
        AddCategory(pos, ExpressionInfo.FromString(string.Empty), GetNewCategoriesGroupingName(), ExpressionInfo.FromString(@""""""), string.Empty);
    }

    private void AddCategory(int pos, ExpressionInfo label, string name, ExpressionInfo grouping, string dataset)
    {
        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            //Vallidate
            if (ReportItem.DataSetName.Length == 0 && dataset.Length > 0)
            {
                ReportItem.DataSetName = dataset;
            }

            // Positions below zero or past the end append the new grouping.
            if (pos < 0 || pos > CategoryGroupings.Count)
            {
                pos = CategoryGroupings.Count;
            }

            var categorySeries = new DynamicCategoriesSeries();
            categorySeries.Label = label;
            // The series label and the grouping label receive the same expression.
            categorySeries.Grouping.Label = label;
            categorySeries.Grouping.Name = name;
            // The grouping starts with exactly one group expression.
            categorySeries.Grouping.GroupExpressions.Add(grouping);

            var categoryGrouping = new CategoryGrouping();
            categoryGrouping.DynamicCategories = categorySeries;
            //Add the category
            CategoryGroupings.Insert(pos, categoryGrouping);
        }
        finally
        {
            EndTransaction();
        }
    }

    /// <summary>
    /// This method adds a dynamic series to the chart.
    ///
    /// <param name="pos">the postion where to add the value</param>
    /// </summary>
    private void AddDynamicSeries(int pos)
    {
        // Default series grouping: empty label, a fresh unique name and a placeholder group
        // expression, with no dataset.
        AddDynamicSeries(pos, ExpressionInfo.FromString(string.Empty), GetNewSeriesGroupingName(), ExpressionInfo.FromString(@""""""), string.Empty);
    }

    private void AddDynamicSeries(int pos, ExpressionInfo label, string name, ExpressionInfo grouping, string dataset)
    {
        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            //Validate
            if (ReportItem.DataSetName.Length == 0 && dataset.Length > 0)
            {
                ReportItem.DataSetName = dataset;
            }

            // Same clamping as AddCategory: an invalid position appends.
            if (pos < 0 || pos > SeriesGroupings.Count)
            {
                pos = SeriesGroupings.Count;
            }

            // Built in the same shape as a category grouping, but wrapped in a SeriesGrouping and
            // inserted into SeriesGroupings.
            var seriesSeries = new DynamicCategoriesSeries();
            seriesSeries.Label = label;
            seriesSeries.Grouping.Label = label;
            seriesSeries.Grouping.Name = name;
            seriesSeries.Grouping.GroupExpressions.Add(grouping);

            var seriesGrouping = new SeriesGrouping();
            seriesGrouping.DynamicSeries = seriesSeries;
            //Add the series
            SeriesGroupings.Insert(pos, seriesGrouping);
        }
        finally
        {
            EndTransaction();
        }
    }

    /// <summary>
    /// This method deletes a chart series from the chart.
    ///
    /// <param name="pos">the postion where to remove the value from</param>
    /// </summary>
    private bool DeleteChartSeries(int pos)
    {
        // Removes the static member and its paired ChartData entry in one transaction. Callers
        // reject negative positions before calling.
        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            //Find the grouping object
            var designSeriesGroupings = SeriesGroupings;
            DesignSeriesGrouping designSeriesGrouping = null;

            // Uses the same last-grouping-with-static-members rule as AddStaticSeries, so both
            // methods work on the same list.
            foreach (DesignSeriesGrouping dsg in designSeriesGroupings)
            {
                if (dsg.StaticSeries != null && dsg.StaticSeries.Count > 0)
                {
                    designSeriesGrouping = dsg;
                }
            }

            //Check if it exists and remove it
            if (designSeriesGrouping == null)
            {
                // Returning inside try still runs the finally block, so EndTransaction is called
                // on every path.
                return false;
            }

            // A position past the last static member fails. For example, with 2 members, pos 2
            // returns false and nothing is removed.
            if (pos > designSeriesGrouping.StaticSeries.Count - 1)
            {
                return false;
            }

            designSeriesGrouping.StaticSeries.RemoveAt(pos);

            if (designSeriesGrouping.StaticSeries.Count == 0)
            {
                // A grouping whose last static member has just been removed is itself removed, so
                // no empty static grouping is left behind.
                designSeriesGroupings.Remove(designSeriesGrouping);
            }

            //Find the common data structure
            var chartData = ChartData;
            // The chart series at the same index is removed, keeping the two lists paired.
            chartData.RemoveAt(pos);
        }
        finally
        {
            EndTransaction();
        }

        return true;
    }

    /// <summary>
    /// Removes item at specified index from the ChartCategories collection.
    /// </summary>
    /// <param name="pos">position at which the item is to be removed</param>
    /// <returns>true if the removal was successful, false otherwise</returns>
    private bool DeleteCategory(int pos)
    {
        // The bounds check runs inside the transaction; the early return still ends it through
        // finally.
        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            if (pos < 0 || pos >= CategoryGroupings.Count)
            {
                return false;
            }

            CategoryGroupings.RemoveAt(pos);
        }
        finally
        {
            EndTransaction();
        }

        return true;
    }

    /// <summary>
    /// Removes item at specified index from the SeriesGroupings collection.
    /// </summary>
    /// <param name="pos">position at which the item is to be removed</param>
    /// <returns>true if the removal was successful, false otherwise</returns>
    private bool DeleteSeries(int pos)
    {
        // Same pattern as DeleteCategory, for the SeriesGroupings collection.
        StartTransaction(TransactionOption.CompleteSerialization);
        try
        {
            if (pos < 0 || pos >= SeriesGroupings.Count)
            {
                return false;
            }

            SeriesGroupings.RemoveAt(pos);
        }
        finally
        {
            EndTransaction();
        }

        return true;
    }

    /// <summary>
    /// This method finds the Label values of all static series
    /// in the chart - used in the Smart Panel combo box.
    /// </summary>
    /// <param name="whichSeries">the selected item</param>
    /// <param name="index">the index of the selected item in the list</param>
    /// <returns>an array of static series labels</returns>
    internal string[] GetStaticSeriesLabels(IComponent whichSeries, out int index)
    {
        // Labels come only from the first grouping that has static members, because of the break.
        // Unlabelled members get a 1-based "Value n" name, so a third unlabelled member shows as
        // "Value 3".
        index = -1;
        var chartSeriesLabelList = new List<string>();
        foreach (SeriesGrouping pos in ReportItem.SeriesGroupings)
        {
            if (pos.StaticSeries != null && pos.StaticSeries.Count > 0)
            {
                for (var pos2 = 0; pos2 < pos.StaticSeries.Count; pos2++)
                {
                    if (pos.StaticSeries[pos2].Label != ExpressionInfo.FromString(string.Empty))
                    {
                        chartSeriesLabelList.Add(pos.StaticSeries[pos2].Label.Expression);
                    }
                    else
                    {
                        chartSeriesLabelList.Add(string.Format(CultureInfo.CurrentCulture, "Value {0}", (pos2 + 1).ToString(CultureInfo.CurrentCulture)));
                    }
                }

                break;
            }
        }

        // The index is the last ChartData position that holds this exact object, or -1 if none
        // does.
        if (ChartData != null)
        {
            for (var pos = 0; pos < ChartData.Count; pos++)
            {
                if (ChartData[pos] == whichSeries)
                {
                    index = pos;
                }
            }
        }

        return chartSeriesLabelList.ToArray();
    }

    /// <summary>
    /// This method finds the grouping DataMember.Name values of all Categories groupings in the chart.
    /// </summary>
    /// <param name="whichCategoriesGrouping">the selected item</param>
    /// <param name="index">the index of the selected item in the list</param>
    /// <returns>an array of Categories group names</returns>
    internal string[] GetCategoryGroupingNames(IComponent whichCategoriesGrouping, out int index)
    {
        // The index counts only groupings that have dynamic categories, so it is a position in the
        // returned list, not in CategoryGroupings.
        index = -1;
        var categoryGrpNames = new List<string>();
        if (CategoryGroupings != null)
        {
            foreach (DesignCategoryGrouping pos in CategoryGroupings)
            {
                if (pos.DynamicCategories != null)
                {
                    if ((object)pos.DynamicCategories == whichCategoriesGrouping)
                    {
                        index = categoryGrpNames.Count;
                    }

                    // The name is read from the Grouping value that the property wrapper holds.
                    var category = ((IPropertyWrapper)(object)pos.DynamicCategories).GetValue("Grouping") as DesignGrouping;
                    categoryGrpNames.Add(category.Name);
                }
            }
        }

        return categoryGrpNames.ToArray();
    }

    /// <summary>
    /// This method finds the grouping DataMember.Name values of all groupings in the chart.
    /// </summary>
    /// <param name="whichSeriesGrouping">the selected item</param>
    /// <param name="index">the index of the selected item in the list</param>
    /// <returns>an array of Series group names</returns>
    internal string[] GetSeriesGroupingNames(IComponent whichSeriesGrouping, out int index)
    {
        // Groupings with static members are skipped. With [static, dynA, dynB] and dynB passed in,
        // the list is [dynA, dynB] and the index is 1.
        index = -1;
        var seriesGrpNames = new List<string>();
        if (SeriesGroupings != null)
        {
            foreach (DesignSeriesGrouping pos in SeriesGroupings)
            {
                if (pos.StaticSeries == null || pos.StaticSeries.Count <= 0)
                {
                    if (pos.DynamicSeries != null)
                    {
                        if ((object)pos.DynamicSeries == whichSeriesGrouping)
                        {
                            index = seriesGrpNames.Count;
                        }

                        var series = ((IPropertyWrapper)(object)pos.DynamicSeries).GetValue("Grouping") as DesignGrouping;
                        seriesGrpNames.Add(series.Name);
                    }
                }
            }
        }

        return seriesGrpNames.ToArray();
    }

    /// <summary>
    /// This retrieves the DesignDynamicCategoriesSeries object of a specified DynamicGrouping.
    /// </summary>
    /// <param name="pos">the selected index inside the DesignDynamicCategoriesSeries</param>
    /// <returns>the DesignDynamicCategoriesSeries object</returns>
    internal DesignDynamicCategoriesSeries GetDynamicCategoriesAt(int pos)
    {
        //Validate
        if (pos < 0 || pos >= CategoryGroupings.Count)
        {
            // Only pos below zero or at least the total count is rejected here. Entries without
            // dynamic categories or a label are not counted, so a valid pos can still return null.
            return null;
        }

        //Locate the right object
        var index = 0;
        // Counts only groupings that have dynamic categories and a label; the pos-th such grouping
        // is returned.
        foreach (DesignCategoryGrouping categoryGrouping in CategoryGroupings)
        {
            if (categoryGrouping.DynamicCategories != null && ((IPropertyWrapper)(object)categoryGrouping.DynamicCategories).GetValue("Label") as ExpressionInfo != null)
            {
                if (index == pos)
                {
                    return (categoryGrouping.DynamicCategories);
                }

                index++;
            }
        }

        return null;
    }

    /// <summary>
    /// This retrieves the DesignDynamicCategoriesSeries object of a specified DynamicGrouping.
    /// </summary>
    /// <param name="pos">the selected index inside the DesignDynamicCategoriesSeries</param>
    /// <returns>the DesignDynamicCategoriesSeries object</returns>
    internal DesignDynamicCategoriesSeries GetDynamicSeriesAt(int pos)
    {
        //Validate
        if (pos < 0 || pos >= SeriesGroupings.Count)
        {
            // Checked against the total count, including any static grouping, before the filtered
            // walk below.
            return null;
        }

        //Locate the right object
        var index = 0;
        // Skips the grouping that has static members, so pos counts only labelled dynamic series
        // groupings.
        foreach (DesignSeriesGrouping seriesGrouping in SeriesGroupings)
        {
            if (seriesGrouping.StaticSeries == null || seriesGrouping.StaticSeries.Count <= 0)
            {
                if (seriesGrouping.DynamicSeries != null && ((IPropertyWrapper)(object)seriesGrouping.DynamicSeries).GetValue("Label") as ExpressionInfo != null)
                {
                    if (index == pos)
                    {
                        return (seriesGrouping.DynamicSeries);
                    }

                    index++;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Gets DesignChartSeries object at specified index.
    /// </summary>
    /// <param name="pos">index of the object</param>
    /// <returns>returns DesignChartSeries object at specified index. null if specified index is an invalid index</returns>
    internal DesignChartSeries GetDesignChartSeriesAt(int pos)
    {
        //Validate
        if (pos < 0 || pos >= ChartData.Count)
        {
            // Unlike the other getters, this one indexes ChartData directly, with no filtering.
            return null;
        }

        return ChartData[pos];
    }

    /// <summary>
    /// Gets the index of DesignCategoryGrouping object passed as parameter
    /// </summary>
    /// <param name="designDynamicCategories">item to find</param>
    /// <returns>index of item found. -1 - otherwise</returns>
    private int GetCategoryGroupingIndex(DesignDynamicCategoriesSeries designDynamicCategories)
    {
        //Validate
        if (designDynamicCategories == null)
        {
            // Returns a position in the full CategoryGroupings collection, which is what the
            // insert and delete methods take, unlike the filtered index from
            // GetCategoryGroupingNames.
            return -1;
        }

        //Locate the right object
        foreach (DesignCategoryGrouping categoryGrouping in CategoryGroupings)
        {
            if (categoryGrouping.DynamicCategories != null)
            {
                // Matched by reference, so only the exact wrapper object shown in the designer is
                // found.
                if ((object)categoryGrouping.DynamicCategories == (object)designDynamicCategories)
                {
                    return CategoryGroupings.IndexOf(categoryGrouping);
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Gets the index of DesignSeriesGrouping object passed as parameter
    /// </summary>
    /// <param name="designDynamicSeries">item to find</param>
    /// <returns>index of item found. -1 - otherwise</returns>
    private int GetSeriesGroupingIndex(DesignDynamicCategoriesSeries designDynamicSeries)
    {
        //Validate
        if (designDynamicSeries == null)
        {
            // Returns a position in the full SeriesGroupings collection, counting the static
            // grouping too, as DeleteSeries and AddDynamicSeries expect.
            return -1;
        }

        //Locate the right object
        foreach (DesignSeriesGrouping seriesGrouping in SeriesGroupings)
        {
            if (seriesGrouping.DynamicSeries != null)
            {
                if ((object)seriesGrouping.DynamicSeries == (object)designDynamicSeries)
                {
                    return SeriesGroupings.IndexOf(seriesGrouping);
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// This method checks if click on chart type menu item resulted in changing chart type
    /// and delegates call to framework method to apply the change if the type is indeed different.
    /// </summary>
    /// <param name="commandId">command id of clicked menu item</param>
    private void ChangeChartType(CommandID commandId)
    {
        // Ids missing from typeCommandMap are ignored, and the chart stays unchanged.
        if (!GetChartTypeFromCommand(commandId, out ChartType type, out ChartSubtype subtype))
        {
            return;
        }

        SetChartType(type, subtype);
    }

    /// <summary>
    /// Changes type, subtype and selector visibility in one transaction, so a single undo reverses
    /// all three.
    /// </summary>
    internal void SetChartType(ChartType type, ChartSubtype subtype)
    {
        StartTransaction();
        try
        {
            // Type is set while sync is off and Subtype after it is back on, so OnComponentChanged
            // syncs the series once, with the final type and subtype pair.
            _suppressSync = true;
            ShadowProperties["Type"].SetValue(ReportItem, type);
            _suppressSync = false;
            ShadowProperties["Subtype"].SetValue(ReportItem, subtype);
            // Once a type has been chosen, the chart type selector is hidden.
            ShadowProperties["DisplayTypeSelector"].SetValue(this, false);
        }
        finally
        {
            EndTransaction();
        }
    }

    public IDesignerHost GetDesignerHost()
    {
        // Makes the base designer host lookup available to other callers.
        return base.GetDesignerHost();
    }

    public override DesignerVerbCollection Verbs
    {
        get
        {
            // A fresh collection is returned on every call, so changes callers make to it do not
            // affect the stored verb sets.
            DesignerVerbCollection verbs = new DesignerVerbCollection();
            verbs.AddRange(IsPartSelected ? _chartPartVerbs : _chartVerbs);
            return verbs;
        }
    }

    protected override void OpenSmartPanel()
    {
        // With a part selected, the page follows that part. Otherwise the page a verb or handler
        // set earlier is kept.
        if (IsPartSelected)
        {
            SmartPanelTarget = ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType);
        }

        // Focus is only taken when the action UI service exists and the panel was shown.
        if (GetService(typeof(DesignerActionUIService)) is DesignerActionUIService designerActionUIService)
        {
            designerActionUIService.ShowUI(Component);
            Focus();
        }
    }
    #endregion
    #region ChartType helpers

    private readonly static ChartTypeCommand[] typeCommandMap;
    /// <summary>
    /// Matches on the id alone. When nothing matches it returns false and leaves Column/Stacked in
    /// the out values, which callers ignore.
    /// </summary>
    private static bool GetChartTypeFromCommand(CommandID cmdID, out ChartType type, out ChartSubtype subType)
    {
        type = ChartType.Column;
        subType = ChartSubtype.Stacked;
        foreach (var cmd in typeCommandMap)
        {
            if (cmd.ID == cmdID.ID)
            {
                type = cmd.Type;
                subType = cmd.SubType;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reverse lookup for marking the current type in menus. A pair not in the map, such as
    /// Line/Stacked, gives null.
    /// </summary>
    internal static CommandID GetCommandForChartType(ChartType type, ChartSubtype subtype)
    {
        //Find the corresponding command
        //We need this to recheck (or have it checked if opening up the specific type)
        foreach (var cmd in typeCommandMap)
        {
            if (cmd.Type == type)
            {
                if (cmd.SubType == subtype)
                {
                    return new CommandID(UIContexts.ReportsUICommandsGroup, cmd.ID);
                }
            }
        }

        return null;
    }
    #endregion
    #region New DesignChartData implementation

    private void DestroyChartData()
    {
        // Nothing to destroy if the wrapper was never built or has already been dropped.
        if (chartData == null)
        {
            return;
        }

        IDesignerHost host = GetDesignerHost();
        // Without a host the wrapper is kept, and ChartData keeps returning the old instance.
        if (host == null)
        {
            return;
        }

        // Each series wrapper is a component, so it is destroyed through the host before the
        // wrapper is dropped, and ChartData then builds a new one.
        foreach (IComponent s in chartData)
        {
            host.DestroyComponent(s);
        }

        chartData = null;
    }

    internal bool IsDataSetCompatible(IDataSet dataset)
    {
        // Compatible when the chart has no dataset yet or the names match ignoring case. An
        // unbound chart accepts any dataset, and "Sales" matches "sales"; null is never
        // compatible.
        return dataset != null &&
            !(ReportItem.DataSetName.Length > 0 && string.Compare(ReportItem.DataSetName, dataset.Name, true, CultureInfo.CurrentCulture) != 0);
    }

    internal void AddDataToValues(DataObjectNavigator field)
    {
        // The field value becomes the data expression and the label that GetFieldValue returns
        // becomes the series label; the value is appended at the end.
        var inScopeName = ReportDesignHelpers.GetFieldValue(ReportItem, field, true, true, out ExpressionInfo label, out string dataset, out _);
        AddStaticSeries(-1, label, inScopeName, dataset);
    }

    internal void AddDataToSeries(DataObjectNavigator field)
    {
        var inScopeName = ReportDesignHelpers.GetFieldValue(ReportItem, field, false, false, out ExpressionInfo labelExpr, out string dataset, out _);
        // The same field expression serves as both the label and the grouping expression of the
        // new series grouping.
        AddDynamicSeries(-1, inScopeName, GetNewSeriesGroupingName(), inScopeName, dataset);
    }

    internal void AddDataToCategories(DataObjectNavigator field)
    {
        var inScopeName = ReportDesignHelpers.GetFieldValue(ReportItem, field, false, false, out ExpressionInfo labelExpr, out string dataset, out _);
        // As with series, the field expression is both the label and the group expression, and the
        // grouping gets a fresh unique name.
        AddCategory(-1, inScopeName, GetNewCategoriesGroupingName(), inScopeName, dataset);
    }

    internal bool GetSelectionStatus(out bool partSelected)
    {
        partSelected = false;

        // With no selection service, both results are false.
        if (SelectionService == null)
        {
            return false;
        }

        // partSelected reports whether this chart is the logical selection; the return value
        // reports whether the component is selected at all.
        partSelected = SelectionService.LogicalSelection == Component;
        return SelectionService.GetComponentSelected(Component);
    }
    #endregion
}
