/*
 * Builds the smart-action list and the menu command handlers for a chart report item in the
 * designer. The handlers act on the chart designer's current plot and selection.
 * GetSortedActionItems puts together category headers, chart property items and the designer's
 * general actions, then passes the collection to InferCommandItems. Each handler carries a
 * UICommand attribute that names a command set, a command ID and, for most, a status method. Add
 * handlers name the new element from the current count of that element. Delete handlers all go
 * through RemovePlotSelectedItem. Chart-type commands share one handler and look up their template
 * through TypeCommandMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.Enterprise.Data.Expressions;
using CommandID = System.ComponentModel.Design.CommandID;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Every method reads selection state from the one DvChartDesigner passed to the constructor:
    /// SelectedPlot, SelectedItem and DataAdorner.SelectedGlyphType.
    /// </summary>
    internal class ChartActionList : DesignerActionList
    {
        /// <summary>
        /// The chart definition taken from the designer's ReportItem; the constructor rejects a
        /// designer whose ReportItem is null.
        /// </summary>
        private readonly GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart _chart;
        /// <summary>
        /// The designer whose plot and selection every handler reads and changes.
        /// </summary>
        private readonly DvChartDesigner _designer;

        /// <summary>
        /// The command-set GUID strings are passed as the first argument of the UICommand
        /// attributes; the copy, cut, delete and paste handlers use the first set and all other
        /// handlers use the second.
        /// </summary>
        private const string StandardCommandSet = "5efc7975-14bc-11cf-9b2b-00aa00573819";
        private const string ChartCommandSet = "25E51843-4FFF-4D70-817C-ADE01A6864A0";

        /// <summary>
        /// IDs for the clipboard and delete commands within StandardCommandSet.
        /// </summary>
        private const int CopyCommand = 15;
        private const int CutCommand = 16;
        private const int DeleteCommand = 17;
        private const int PasteCommand = 26;

        /// <summary>
        /// IDs for the chart-element commands within ChartCommandSet;
        /// UpdateSelectedItemCommandStatus switches on these values to decide whether each command
        /// is enabled.
        /// </summary>
        private const int AddCategoryCommand = 4177;
        private const int DeleteCategoryCommand = 4178;
        private const int AddValueCommand = 4179;
        private const int DeleteValueCommand = 4180;
        private const int AddDetailCommand = 4181;
        private const int DeleteDetailCommand = 4182;
        private const int DeleteColorCommand = 4184;
        private const int DeleteShapeCommand = 4192;
        private const int DeleteSizeCommand = 4194;
        private const int EditTextPropertyCommand = 4244;
        private const int AddCustomLabelCommand = 4352;
        private const int DeleteCustomLabelCommand = 4353;
        private const int AddPointerCommand = 4354;
        private const int DeletePointerCommand = 4355;
        private const int EditSeriesCommand = 4358;
        private const int EditSeriesGroupCommand = 4359;
        private const int EditCategoryCommand = 4360;
        private const int EditColorLegendSeriesCommand = 4361;
        private const int EditShapeLegendSeriesCommand = 4368;
        private const int EditSizeLegendSeriesCommand = 4369;
        private const int EditFiltersCommand = 61463;
        private const int EditActionCommand = 61472;

        /// <summary>
        /// Chart-type command IDs; each one also appears as a literal key in TypeCommandMap, so a
        /// value changed here must be changed there too.
        /// </summary>
        private const int ColumnCommand = 4195;
        private const int ColumnStackedCommand = 4196;
        private const int ColumnPercentCommand = 4197;
        private const int BarCommand = 4198;
        private const int BarStackedCommand = 4199;
        private const int BarPercentCommand = 4200;
        private const int LineCommand = 4201;
        private const int LineSmoothCommand = 4208;
        private const int AreaCommand = 4209;
        private const int AreaStackedCommand = 4210;
        private const int AreaPercentCommand = 4211;
        private const int PieCommand = 4212;
        private const int DoughnutCommand = 4213;
        private const int PyramidCommand = 4214;
        private const int FunnelCommand = 4215;
        private const int BubbleCommand = 4216;
        private const int ScatterCommand = 4217;
        private const int GanttCommand = 4224;
        private const int CandlestickCommand = 4225;
        private const int HighLowCloseCommand = 4226;
        private const int HighLowOpenCloseCommand = 4227;
        private const int SpiralCommand = 4228;
        private const int SpiralStackedCommand = 4229;
        private const int SpiralPercentCommand = 4230;
        private const int PolarCommand = 4231;
        private const int PolarStackedCommand = 4232;
        private const int PolarPercentCommand = 4233;
        private const int RadarAreaCommand = 4240;
        private const int RadarBubbleCommand = 4241;
        private const int RadarScatterCommand = 4242;
        private const int RadarLineCommand = 4243;
        private const int RangeAreaCommand = 4247;
        private const int RangeBarCommand = 4248;
        private const int RangeColumnCommand = 4249;
        private const int GaugeCommand = 4356;

        /// <summary>
        /// Maps each chart-type command ID to the template it applies; OnChartType uses it to pick
        /// the template and UpdateSelectedItemCommandStatus uses it to mark the current one. Pie,
        /// Doughnut, Pyramid and Funnel map to the Stacked template members.
        /// </summary>
        private static readonly Dictionary<int, DvChartTemplateType> TypeCommandMap =
            new Dictionary<int, DvChartTemplateType>
        {
            {4195, DvChartTemplateType.Column},
            {4196, DvChartTemplateType.ColumnStacked},
            {4197, DvChartTemplateType.ColumnPercent},
            {4198, DvChartTemplateType.Bar},
            {4199, DvChartTemplateType.BarStacked},
            {4200, DvChartTemplateType.BarPercent},
            {4201, DvChartTemplateType.Line},
            {4208, DvChartTemplateType.LineSmooth},
            {4209, DvChartTemplateType.Area},
            {4210, DvChartTemplateType.AreaStacked},
            {4211, DvChartTemplateType.AreaPercent},
            {4212, DvChartTemplateType.PieStacked},
            {4213, DvChartTemplateType.DoughnutStacked},
            {4214, DvChartTemplateType.PyramidStacked},
            {4215, DvChartTemplateType.FunnelStacked},
            {4216, DvChartTemplateType.Bubble},
            {4217, DvChartTemplateType.Scatter},
            {4224, DvChartTemplateType.Gantt},
            {4225, DvChartTemplateType.Candlestick},
            {4226, DvChartTemplateType.HighLowClose},
            {4227, DvChartTemplateType.HighLowOpenClose},
            {4228, DvChartTemplateType.Spiral},
            {4229, DvChartTemplateType.SpiralStacked},
            {4230, DvChartTemplateType.SpiralPercent},
            {4231, DvChartTemplateType.Polar},
            {4232, DvChartTemplateType.PolarStacked},
            {4233, DvChartTemplateType.PolarPercent},
            {4240, DvChartTemplateType.RadarArea},
            {4241, DvChartTemplateType.RadarBubble},
            {4242, DvChartTemplateType.RadarScatter},
            {4243, DvChartTemplateType.RadarLine},
            {4247, DvChartTemplateType.RangeArea},
            {4248, DvChartTemplateType.RangeBar},
            {4249, DvChartTemplateType.RangeColumn},
            {4356, DvChartTemplateType.Gauge}
        };

        /// <summary>
        /// Hands the designer's component to the base action list and keeps the designer and its
        /// chart definition for later use by the handlers.
        /// </summary>
        public ChartActionList(DvChartDesigner a) : base(a.Component)
        {
            this._designer = a;
            this._chart = a.ReportItem;

            // Having no chart definition makes the list unusable, so construction fails here
            // instead of failing later in a handler.
            if (this._chart == null)
            {
                throw new ArgumentException("designer");
            }
        }

        /// <summary>
        /// Builds a new collection on each call: the two category headers first, then property
        /// items, then the designer's general actions, then whatever InferCommandItems adds.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            var collection1 = new DesignerActionItemCollection();
            collection1.Add(new ActionCategoryItem("Appearance"));
            collection1.Add(new ActionCategoryItem("Data"));

            // Only shadow properties that ReportComponentDesigner.IsDesignerProperty accepts for
            // the Chart type become property items.
            foreach (PropertyDescriptor p in _designer.ShadowProperties.PropertyDescriptors)
            {
                // Properties declared on DvChartDesigner are edited on the designer itself; all
                // others are edited on the chart report item.
                if (ReportComponentDesigner.IsDesignerProperty(p, typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart)))
                    collection1.Add(new PropertyActionItem(p,
                        p.ComponentType == typeof(DvChartDesigner) ? ((IComponent) this._designer) : _designer.ReportItem));
            }
            // The general actions are built against this list, so they sit after the chart
            // properties in the collection.
            foreach (var designerActionItem in _designer.GetGeneralActionList(this))
            {
                collection1.Add(designerActionItem);
            }

            // Called last, once the collection already holds the headers, property items and
            // general actions.
            InferCommandItems(this, collection1);
            return collection1;
        }

        /// <summary>
        /// Removes the selected plot element. The selected glyph type picks the removal call, and
        /// the selected item must be the designer type that goes with it. A mismatch returns an
        /// execution error without changing anything. A glyph type with no case here does nothing
        /// and still reports NoError.
        /// </summary>
        private CommandStatus RemovePlotSelectedItem()
        {
            // The Color, Shape and Size cases only check that the selection is a
            // LegendSeriesDesigner and then clear that legend's value on the plot; the other cases
            // pass the selected designer to the removal call.
            switch (_designer.DataAdorner.SelectedGlyphType)
            {
                case PlotGlyphType.SeriesGroup:
                    if (_designer.SelectedItem is SeriesGroupingDesigner detailDesigner)
                        _designer.RemoveSeriesGroupFromPlot(detailDesigner);
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the details");
                    break;
                case PlotGlyphType.Color:
                    if (_designer.SelectedItem is LegendSeriesDesigner)
                        _designer.RemoveColorValueFromPlot();
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the color value");
                    break;
                case PlotGlyphType.Shape:
                    if (_designer.SelectedItem is LegendSeriesDesigner)
                        _designer.RemoveShapeValueFromPlot();
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the shape value");
                    break;
                case PlotGlyphType.Size:
                    if (_designer.SelectedItem is LegendSeriesDesigner)
                        _designer.RemoveSizeValueFromPlot();
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the size value");
                    break;
                case PlotGlyphType.Series:
                    if (_designer.SelectedItem is DataSeriesDesigner dataSeriesDesigner)
                        _designer.RemoveSeriesFromPlot(dataSeriesDesigner);
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the value");
                    break;
                case PlotGlyphType.Category:
                    if (_designer.SelectedItem is CategoryGroupingDesigner categoryGroupingDesigner)
                        _designer.RemoveCategoryGroupFromPlot(categoryGroupingDesigner);
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the category value");
                    break;
                case PlotGlyphType.Pointer:
                    if (_designer.SelectedItem is PointerDesigner pointerDesigner)
                        _designer.RemovePointerValueFromPlot(pointerDesigner);
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the pointer value");
                    break;
                case PlotGlyphType.CustomLabel:
                    if (_designer.SelectedItem is CustomLabelDesigner customLabelDesigner)
                        _designer.RemoveCustomLabelValueFromPlot(customLabelDesigner);
                    else
                        return CommandStatus.CreateExecutionError("Failed to delete the label value");
                    break;
            }

            // Reached after a successful removal or when the glyph type has no case above.
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Adding needs a selected plot, because the add handlers read their counts from
        /// SelectedPlot.
        /// </summary>
        private bool CanAddPlotItem()
        {
            return _designer.SelectedPlot != null;
        }

        /// <summary>
        /// Same glyph-to-designer pairing as RemovePlotSelectedItem. In addition, a Color, Shape or
        /// Size legend can be removed only when its Field is set.
        /// </summary>
        private bool CanRemovePlotItem()
        {
            switch (_designer.DataAdorner.SelectedGlyphType)
            {
                case PlotGlyphType.SeriesGroup:
                    return _designer.SelectedItem is SeriesGroupingDesigner;
                case PlotGlyphType.Series:
                    return _designer.SelectedItem is DataSeriesDesigner;
                case PlotGlyphType.Category:
                    return _designer.SelectedItem is CategoryGroupingDesigner;
                case PlotGlyphType.Color:
                    // A legend whose Field is null or empty has nothing to remove, so the delete
                    // command stays disabled.
                    return _designer.SelectedItem is LegendSeriesDesigner colorLegend &&
                        !colorLegend.Field.IsNullOrEmpty();
                case PlotGlyphType.Shape:
                    return _designer.SelectedItem is LegendSeriesDesigner shapeLegend &&
                        !shapeLegend.Field.IsNullOrEmpty();
                case PlotGlyphType.Size:
                    return _designer.SelectedItem is LegendSeriesDesigner sizeLegend &&
                        !sizeLegend.Field.IsNullOrEmpty();
                case PlotGlyphType.Pointer:
                    return _designer.SelectedItem is PointerDesigner;
                case PlotGlyphType.CustomLabel:
                    return _designer.SelectedItem is CustomLabelDesigner;
            }
            // Any glyph type without a case above, including one with no selection, throws here.
            // Status queries for the delete and remove commands that use this method therefore
            // need a recognized glyph type.
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The copy, cut and paste handlers set the output collection to null and return NoError;
        /// their status comes from UpdateCopyCutPasteStatus.
        /// </summary>
        [UICommand(StandardCommandSet, CopyCommand, "UpdateCopyCutPasteStatus")]
        private CommandStatus OnCopy(ICollection oE, out ICollection c)
        {
            c = null;
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, CutCommand, "UpdateCopyCutPasteStatus")]
        private CommandStatus OnCut(ICollection oE, out ICollection c)
        {
            c = null;
            return CommandStatus.NoError;
        }

        [UICommand(StandardCommandSet, PasteCommand, "UpdateCopyCutPasteStatus")]
        private CommandStatus OnPaste(ICollection oE, out ICollection c)
        {
            c = null;
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Returns the same state for every command ID it is given: true for the first flag and
        /// false for the other two.
        /// </summary>
        private CommandState UpdateCopyCutPasteStatus(int a)
        {
            return new CommandState(true, false, false);
        }

        /// <summary>
        /// Delete uses its own status method, built from the selected item's type, instead of the
        /// glyph-based checks in UpdateSelectedItemCommandStatus.
        /// </summary>
        [UICommand(StandardCommandSet, DeleteCommand, "UpdateDeleteCommandStatus")]
        private CommandStatus OnDelete(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        /// <summary>
        /// The first state flag follows whether the data adorners are visible; the second is true
        /// only for a removable selection; the third is always false.
        /// </summary>
        private CommandState UpdateDeleteCommandStatus(int id)
        {
            // Because && binds tighter than ||, the legend test reads as one clause. A
            // LegendSeriesDesigner counts as removable when its Field is set or its Mode is
            // SeriesGroups or DataValues.
            bool isButtonEnabled = (_designer.SelectedItem is DataSeriesDesigner ||
                                    _designer.SelectedItem is SeriesGroupingDesigner ||
                        _designer.SelectedItem is LegendSeriesDesigner legend && (!legend.Field.IsNullOrEmpty() || legend.Mode == LegendMode.SeriesGroups || legend.Mode == LegendMode.DataValues) ||
                                    _designer.SelectedItem is CategoryGroupingDesigner ||
                        _designer.SelectedItem is CustomLabelDesigner ||
                        _designer.SelectedItem is PointerDesigner);
            // The first flag is taken from DataAdornersVisible, so the command's visibility
            // follows the adorners whatever the selection.
            return new CommandState(
                _designer.DataAdornersVisible, isButtonEnabled, false);
        }

        /// <summary>
        /// The status method enables this only when a plot is selected, and the new expression is
        /// built from that plot.
        /// </summary>
        [UICommand(ChartCommandSet, AddValueCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddValue(ICollection oE, out ICollection c)
        {
            c = null;
            if (_designer == null)
                return CommandStatus.NoError;
            // The new series expression is numbered by the current series count; with two series
            // already on the plot, this adds "=Series2".
            _designer.AddSeriesToPlot(ExpressionInfo.FromString($"=Series{_designer.SelectedPlot.DataSeries.Count}"));
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, DeleteValueCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteValue(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        /// <summary>
        /// Follows the same pattern as OnAddValue, counting category groupings instead of series.
        /// </summary>
        [UICommand(ChartCommandSet, AddCategoryCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddCategory(ICollection oE, out ICollection c)
        {
            c = null;
            // With no category groupings yet, the first one added is "=Category0"; the number
            // comes from the count, so after a deletion it can repeat a name already in use.
            _designer.AddCategoryGroupToPlot(ExpressionInfo.FromString(
                $"=Category{_designer.SelectedPlot.CategoryGroupings.Count}"));
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, DeleteCategoryCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteCategory(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        /// <summary>
        /// Adds a series grouping named from the SeriesGroupings count, such as "=SeriesGroup1"
        /// when one already exists.
        /// </summary>
        [UICommand(ChartCommandSet, AddDetailCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddDetail(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.AddSeriesGroupToPlot(ExpressionInfo.FromString(
                $"=SeriesGroup{_designer.SelectedPlot.SeriesGroupings.Count}"));
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, DeleteDetailCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteDetail(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        [UICommand(ChartCommandSet, DeleteColorCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteColor(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        [UICommand(ChartCommandSet, DeleteShapeCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteShape(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        [UICommand(ChartCommandSet, DeleteSizeCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteSize(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        /// <summary>
        /// Pointers and custom labels are counted on the plot's Config, not on the plot itself.
        /// </summary>
        [UICommand(ChartCommandSet, AddPointerCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddPointer(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.AddPointerToPlot(ExpressionInfo.FromString($"=Pointer{_designer.SelectedPlot.Config.Pointers.Count}"));
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, DeletePointerCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeletePointer(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        /// <summary>
        /// With three custom labels already present, this adds "=Label3".
        /// </summary>
        [UICommand(ChartCommandSet, AddCustomLabelCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnAddCustomLabel(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.AddCustomLabelToPlot(ExpressionInfo.FromString(
                $"=Label{_designer.SelectedPlot.Config.CustomLabels.Count}"));
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, DeleteCustomLabelCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnDeleteCustomLabel(ICollection oE, out ICollection c)
        {
            c = null;
            return RemovePlotSelectedItem();
        }

        /// <summary>
        /// Serves as the shared status method for most chart commands. Every branch sets the first
        /// flag to true. The second flag is set per command ID, and the third flag is true only for
        /// the chart type that matches the selected plot. A command ID with no case and no entry in
        /// TypeCommandMap gets true, true, false.
        /// </summary>
        private CommandState UpdateSelectedItemCommandStatus(int id)
        {
            var cs = true;
            var isEnabled = true;
            // Add commands need a selected plot; remove commands use the glyph-based check; edit
            // commands need a selected item of the matching designer type.
            switch (id)
            {
                case AddValueCommand:
                case AddCategoryCommand:
                case AddDetailCommand:
                    isEnabled = CanAddPlotItem();
                    break;
                case DeleteValueCommand:
                case DeleteCategoryCommand:
                case DeleteDetailCommand:
                    isEnabled = CanRemovePlotItem();
                    break;
                // These three cases read the legend designers of SelectedPlot directly, applying
                // the same Field-or-Mode rule that UpdateDeleteCommandStatus applies to a selected
                // legend.
                case DeleteColorCommand:
                    isEnabled = !_designer.SelectedPlot.ColorLegendDesigner.Field.IsNullOrEmpty() || _designer.SelectedPlot.ColorLegendDesigner.Mode == LegendMode.SeriesGroups || _designer.SelectedPlot.ColorLegendDesigner.Mode == LegendMode.DataValues;
                    break;
                case DeleteShapeCommand:
                    isEnabled = !_designer.SelectedPlot.ShapeLegendDesigner.Field.IsNullOrEmpty() || _designer.SelectedPlot.ShapeLegendDesigner.Mode == LegendMode.SeriesGroups || _designer.SelectedPlot.ShapeLegendDesigner.Mode == LegendMode.DataValues;
                    break;
                case DeleteSizeCommand:
                    isEnabled = !_designer.SelectedPlot.SizeLegendDesigner.Field.IsNullOrEmpty() || _designer.SelectedPlot.SizeLegendDesigner.Mode == LegendMode.SeriesGroups || _designer.SelectedPlot.SizeLegendDesigner.Mode == LegendMode.DataValues;
                    break;
                // The text-property command is enabled whatever is selected.
                case EditTextPropertyCommand:
                    isEnabled = true;
                    break;
                case AddPointerCommand:
                case AddCustomLabelCommand:
                    isEnabled = CanAddPlotItem();
                    break;
                case DeletePointerCommand:
                case DeleteCustomLabelCommand:
                    isEnabled = CanRemovePlotItem();
                    break;
                case EditSeriesCommand:
                    isEnabled = _designer.SelectedItem is DataSeriesDesigner;
                    break;
                case EditSeriesGroupCommand:
                    isEnabled = _designer.SelectedItem is SeriesGroupingDesigner;
                    break;
                case EditCategoryCommand:
                    isEnabled = _designer.SelectedItem is CategoryGroupingDesigner;
                    break;
                case EditColorLegendSeriesCommand:
                case EditShapeLegendSeriesCommand:
                case EditSizeLegendSeriesCommand:
                    isEnabled = _designer.SelectedItem is LegendSeriesDesigner;
                    break;
                // Chart-type commands have no case of their own; they land here and are always
                // enabled.
                default:
                    // The third flag marks the chart-type command that matches the selected plot's
                    // current template.
                    if (TypeCommandMap.TryGetValue(id, out var groupTemplate))
                        return new CommandState(cs, isEnabled, CheckIfTemplateSelected(groupTemplate));
                    break;
            }
            return new CommandState(cs, isEnabled, false);
        }

        /// <summary>
        /// Reports whether the selected plot currently matches the given template, rebuilding a
        /// template type from the plot's type, stacking arrangement, Y-axis scale and line aspect.
        /// With no selected plot it returns false.
        /// </summary>
        private bool CheckIfTemplateSelected(DvChartTemplateType template)
        {
            // SelectedPlot may be null; the null-conditional operator then leaves plot null, and
            // the method returns false.
            var plot = _designer.SelectedPlot?.Component;
            if (plot == null)
                return false;

            // Pie and doughnut plots share PlotType.Pie and differ only by InnerRadius: 0 matches
            // PieStacked, and any value above 0 matches DoughnutStacked.
            if (template == DvChartTemplateType.PieStacked)
                return plot.Type == PlotType.Pie && plot.Config.InnerRadius == 0;
            if (template == DvChartTemplateType.DoughnutStacked)
                return plot.Type == PlotType.Pie && plot.Config.InnerRadius > 0;

            // The suffix is appended to the plot type name to form the string passed to
            // BuildAppropriateTemplateType.
            string typeSuffix = null;
            // Column, Bar and Area stacked or percent templates get no suffix, so their name is
            // only the plot type, such as "Column", and the arrangement and percent flags carry
            // the rest. Other templates take the suffix from their own name: SpiralPercent gives
            // "Percent", so a Spiral plot is passed as "SpiralPercent".
            if (template != DvChartTemplateType.AreaStacked && template != DvChartTemplateType.AreaPercent &&
                template != DvChartTemplateType.ColumnStacked && template != DvChartTemplateType.ColumnPercent &&
                template != DvChartTemplateType.BarStacked && template != DvChartTemplateType.BarPercent)
                typeSuffix = template.ToString().EndsWith("Stacked") ? "Stacked"
                : template.ToString().EndsWith("Percent") ? "Percent" : null;
            // Stacking is read from the plot's SeriesArrangement.
            bool arrangement = plot.Config.SeriesArrangement == Arrangement.Stack;
            // A stacked plot counts as percent when any Y axis that lists this plot by name uses a
            // Percentage scale. An unstacked plot never counts as percent.
            bool isPercent = arrangement && _designer.ReportItem.PlotArea.Axes.Any(b =>
                 b.Type == AxisType.Y && b.Plots.Contains(plot.Name) && b.Scale == ValueScaleType.Percentage);
            // A non-stacked Column plot, for example, passes "Column" with both flags false. The
            // resulting type is compared with the template below.
            var type = UI.TemplateManager.BuildAppropriateTemplateType($"{plot.Type}{typeSuffix}", arrangement, isPercent);
            // A spline line is not told apart from a plain line by the built type, so
            // LineAspect.Spline turns Line into LineSmooth here.
            if (type == DvChartTemplateType.Line &&
                plot.Config.LineAspect == LineAspect.Spline)
                type = DvChartTemplateType.LineSmooth;
            return type == template;
        }

        /// <summary>
        /// One handler serves all chart-type commands; each attribute links another ID to the same
        /// status method, which marks the current type.
        /// </summary>
        [UICommand(ChartCommandSet, ColumnCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, ColumnStackedCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, ColumnPercentCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, BarCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, BarStackedCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, BarPercentCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, LineCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, LineSmoothCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, AreaCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, AreaStackedCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, AreaPercentCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, PieCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, DoughnutCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, PyramidCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, FunnelCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, BubbleCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, ScatterCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, GanttCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, CandlestickCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, HighLowCloseCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, HighLowOpenCloseCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, SpiralCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, SpiralStackedCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, SpiralPercentCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, PolarCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, PolarStackedCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, PolarPercentCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RadarAreaCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RadarBubbleCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RadarScatterCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RadarLineCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RangeAreaCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RangeBarCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, RangeColumnCommand, "UpdateSelectedItemCommandStatus")]
        [UICommand(ChartCommandSet, GaugeCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnChartType(ICollection oE, out ICollection c)
        {
            c = null;
            // The handler learns which chart-type command ran only from the execution context, so
            // a missing CommandID or an ID not in the map is reported as an error.
            if (!(PeekExecutionContext() is CommandID commandId) || !TypeCommandMap.ContainsKey(commandId.ID))
                return CommandStatus.CreateExecutionError("Unknown error");
            // Applies the template mapped from the invoked command ID, such as Line for
            // LineCommand.
            _designer.SetTemplate(TypeCommandMap[commandId.ID]);
            return CommandStatus.NoError;
        }

        /// <summary>
        /// No status method is named for this command, unlike most other handlers.
        /// </summary>
        [UICommand(ChartCommandSet, EditActionCommand)]
        private CommandStatus OnEditAction(ICollection oE, out ICollection c)
        {
            // Without a CommandID in the execution context, the command is reported as
            // unsupported.
            var ce = PeekExecutionContext() as CommandID;
            c = null;
            if (ce == null)
                return CommandStatus.UnsupportedCommand;
            if (ce.ID == EditActionCommand)
            {
                // oE is read as an int array. Its first element selects either an encoding page or
                // the general action page.
                int value = (oE as int[])[0];
                // A value defined in LegendType opens the encoding action page for that legend
                // type; any other value opens the plain action page.
                if (Enum.IsDefined(typeof(LegendType), value))
                {
                    _designer.SmartPanelTarget = SmartPanelTargetPage.EncodingActionPage;
                    _designer.EncodingType = (LegendType)Enum.ToObject(typeof(LegendType), value);
                }
                else
                    _designer.SmartPanelTarget = SmartPanelTargetPage.ActionPage;

                // The panel is shown only for a sited component. The target is reset to HomePage
                // after ShowUI, so the next panel that opens without its own target starts on the
                // home page.
                if (Component != null && Component.Site != null)
                {
                    if (
                        _designer.Component.Site.GetService(typeof(DesignerActionUIService))
                            is DesignerActionUIService service)
                        service.ShowUI(Component);

                    // Reset only inside this branch; without a site, the target set above stays in
                    // place.
                    _designer.SmartPanelTarget = SmartPanelTargetPage.HomePage;
                }
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// Follows the same steps as OnEditAction, but always targets the filters page and takes no
        /// value from oE.
        /// </summary>
        [UICommand(ChartCommandSet, EditFiltersCommand)]
        private CommandStatus OnEditFiltersAction(ICollection oE, out ICollection c)
        {
            var ce = PeekExecutionContext() as CommandID;
            c = null;
            if (ce == null)
                return CommandStatus.UnsupportedCommand;
            if (ce.ID == EditFiltersCommand)
            {
                // Must be set before ShowUI, since the panel is opened on this target page.
                _designer.SmartPanelTarget = SmartPanelTargetPage.FiltersPage;

                if (Component != null && Component.Site != null)
                {
                    if (
                        _designer.Component.Site.GetService(typeof(DesignerActionUIService))
                            is DesignerActionUIService service)
                        service.ShowUI(Component);

                    // Restores the default page once the panel has been shown.
                    _designer.SmartPanelTarget = SmartPanelTargetPage.HomePage;
                }
            }

            return CommandStatus.NoError;
        }

        /// <summary>
        /// This handler and every edit handler below call OpenSelectedComponentSmartPanel. They
        /// differ only in the command ID and in the enabling rule set in
        /// UpdateSelectedItemCommandStatus.
        /// </summary>
        [UICommand(ChartCommandSet, EditTextPropertyCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus onOpenPropertyDialog(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }

        /// <summary>
        /// Enabled only while a DataSeriesDesigner is selected.
        /// </summary>
        [UICommand(ChartCommandSet, EditSeriesCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditSeries(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, EditSeriesGroupCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditSeriesGroup(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, EditCategoryCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditCategory(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }

        /// <summary>
        /// The color, shape and size legend edit commands are all enabled for any selected
        /// LegendSeriesDesigner, whichever legend it belongs to.
        /// </summary>
        [UICommand(ChartCommandSet, EditColorLegendSeriesCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditColorLegendSeries(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, EditShapeLegendSeriesCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditShapeLegendSeries(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }

        [UICommand(ChartCommandSet, EditSizeLegendSeriesCommand, "UpdateSelectedItemCommandStatus")]
        private CommandStatus OnEditSizeLegendSeries(ICollection oE, out ICollection c)
        {
            c = null;
            _designer.OpenSelectedComponentSmartPanel();
            return CommandStatus.NoError;
        }
    }
}
