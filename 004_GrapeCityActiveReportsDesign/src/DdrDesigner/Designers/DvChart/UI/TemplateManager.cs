/*
 * Reshapes a chart plot definition and its two axes to match a chosen chart template, and maps a
 * plot back to the template it represents. ApplyTemplate works from a DvChartTemplateType,
 * ApplyDefaultTemplate works from a PlotType plus the stacking, percent scale and inner radius it
 * reads from the existing plot, and ClearTemplate strips the plot back to an empty state. Each
 * entry point first passes the plot and axes through CreateTemplateContext, which resets them in
 * place or creates new ones. Each series' data values are then reshaped to the single, XY or
 * multi-value layout the target plot type reads, and a per-type Apply method sets the plot type,
 * arrangement, scales, angles and legend modes. Axis formats are derived last from the resulting
 * scales. ChartTemplateContext carries the plot and axes and performs the collection edits, while
 * ResolveTemplateType runs the mapping in reverse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

internal static class TemplateManager
{
    /// <summary>
    /// Default axis titles, used only when CreateTemplateContext has to create an axis because none
    /// was passed in.
    /// </summary>
    private const string AxisXTitle = "Category";
    private const string AxisYTitle = "Value";
    /// <summary>
    /// Name given to every plot built by CreatePlot; axes created alongside it list this name in
    /// their Plots collection, which is how an axis is bound to a plot.
    /// </summary>
    private const string PlotName = "Plot1";
    /// <summary>
    /// Border style name written into grid lines, axis lines and series borders across the
    /// templates.
    /// </summary>
    private const string SolidBorderStyle = "Solid";

    /// <summary>
    /// Creates a new chart template object that can be used to update template chart design.
    /// </summary>
    /// <param name="chart">The chart object.</param>
    /// <param name="type">The selected chart type.</param>
    /// <returns>The <see cref="ChartTemplateContext"/> object that can be used to update template chart's design.</returns>
    public static ChartTemplateContext CreateContext(Chart chart, DvChartTemplateType type)
    {
        // Passing null for the plot and both axes makes CreateTemplateContext build a fresh Plot1
        // with new Category and Value axes; CreateAxis does not add those axes to chart, so the
        // caller receives them only through the returned context.
        return ApplyTemplate(chart, null, null, null, type);
    }

    /// <summary>
    /// Creates a new chart template object based on provided chart, plot, axis and chart template objects.
    /// </summary>
    /// <param name="chart">The chart object.</param>
    /// <param name="type">The selected chart type.</param>
    /// <param name="plot">The plot object. Can be null.</param>
    /// <param name="axisX">The X axis object. Can be null.</param>
    /// <param name="axisY">The Y axis object. Can be null.</param>
    /// <param name="designer"> DvChartDesigner designer object. Can be null.</param>
    /// <returns>The <see cref="ChartTemplateContext"/> object that can be used to update template chart's design using provided objects.</returns>
    public static ChartTemplateContext ApplyTemplate(
        Chart chart,
        Plot plot,
        Axis axisX,
        Axis axisY,
        DvChartTemplateType type,
        DvChartDesigner designer = null)
    {
        // A designer's chart is the page model's DV chart (the kept designers are the DV set): the designer applies the
        // template to it through the kept TemplateManager. The context below shapes the definition model's objects.
        designer?.SetTemplate(type);
        // The context is built before any template step, so properties left by a previous template
        // (swapped axes, inner radius, series opacity, marker shape) are reset before the new
        // template's values are written.
        var context = CreateTemplateContext(chart, plot, axisX, axisY);
        switch (type)
        {
            // For the column family, plain Column clusters its series, while ColumnStacked and
            // ColumnPercent stack them; only ColumnPercent switches the Y axis to a percent scale.
            case DvChartTemplateType.Column:
            case DvChartTemplateType.ColumnStacked:
            case DvChartTemplateType.ColumnPercent:
                PrepareSingleValueSeries(context);
                ApplyColumnTemplate(context, type);
                break;
            case DvChartTemplateType.RangeColumn:
                // Range charts read two values per series, so each series that has values is
                // rebuilt as a Lower and an Upper value.
                PrepareMultiValueSeries(context, 2);
                ApplyRangeColumnTemplate(context);
                break;
            case DvChartTemplateType.Bar:
            case DvChartTemplateType.BarStacked:
            case DvChartTemplateType.BarPercent:
                PrepareSingleValueSeries(context);
                ApplyBarTemplate(context, type);
                break;
            case DvChartTemplateType.RangeBar:
                PrepareMultiValueSeries(context, 2);
                ApplyRangeBarTemplate(context);
                break;
            case DvChartTemplateType.Line:
            case DvChartTemplateType.LineSmooth:
                // Line charts use the two-slot XY layout: a series holding one value gets an empty
                // X value in front of it.
                PrepareXYSeries(context);
                ApplyLineTemplate(context, type);
                break;
            case DvChartTemplateType.Area:
            case DvChartTemplateType.AreaStacked:
            case DvChartTemplateType.AreaPercent:
                PrepareSingleValueSeries(context);
                ApplyAreaTemplate(context, type);
                break;
            case DvChartTemplateType.RangeArea:
                PrepareMultiValueSeries(context, 2);
                ApplyRangeAreaTemplate(context);
                break;
            case DvChartTemplateType.Pie:
            case DvChartTemplateType.PieStacked:
            case DvChartTemplateType.Doughnut:
            case DvChartTemplateType.DoughnutStacked:
                // All four pie and doughnut variants share one template; ApplyPieTemplate derives
                // the inner radius and the arrangement from type.
                PrepareSingleValueSeries(context);
                ApplyPieTemplate(context, type);
                break;
            case DvChartTemplateType.Spiral:
            case DvChartTemplateType.SpiralStacked:
            case DvChartTemplateType.SpiralPercent:
                PrepareSingleValueSeries(context);
                ApplySpiralTemplate(context, type);
                break;
            case DvChartTemplateType.Polar:
            case DvChartTemplateType.PolarStacked:
            case DvChartTemplateType.PolarPercent:
                PrepareSingleValueSeries(context);
                ApplyPolarTemplate(context, type);
                break;
            case DvChartTemplateType.Pyramid:
            case DvChartTemplateType.PyramidStacked:
                PrepareSingleValueSeries(context);
                ApplyPyramidTemplate(context, type);
                break;
            case DvChartTemplateType.Funnel:
            case DvChartTemplateType.FunnelStacked:
                PrepareSingleValueSeries(context);
                ApplyFunnelTemplate(context, type);
                break;
            case DvChartTemplateType.Bubble:
                // Bubble series get the XY layout before the template; the size series is not
                // cleared by ApplyBubbleTemplate.
                PrepareXYSeries(context);
                ApplyBubbleTemplate(context);
                break;
            case DvChartTemplateType.Scatter:
                // Scatter is the only case here with no value preparation step, so each series
                // keeps its values exactly as they are.
                ApplyScatterTemplate(context);
                break;
            case DvChartTemplateType.Gantt:
                PrepareMultiValueSeries(context, 2);
                ApplyGanttTemplate(context);
                break;
            case DvChartTemplateType.Candlestick:
                // Candlestick series are rebuilt as four values in the order High, Low, Open,
                // Close.
                PrepareMultiValueSeries(context, 4);
                ApplyCandlestickTemplate(context);
                break;
            case DvChartTemplateType.HighLowClose:
            case DvChartTemplateType.HighLowOpenClose:
                // HighLowClose gets three values (High, Low, Close) and HighLowOpenClose four
                // (High, Low, Open, Close).
                PrepareMultiValueSeries(context, type == DvChartTemplateType.HighLowClose ? 3 : 4);
                ApplyHighLowOpenCloseTemplate(context, type);
                break;
            case DvChartTemplateType.RadarArea:
                PrepareSingleValueSeries(context);
                // The radar axis setup runs after CreateTemplateContext has turned the X major
                // grid off, so radar charts turn it back on with a solid style before the radar
                // template is applied.
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarAreaTemplate(context);
                break;
            case DvChartTemplateType.RadarBubble:
                PrepareXYSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarBubbleTemplate(context);
                break;
            case DvChartTemplateType.RadarScatter:
                PrepareXYSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarScatterTemplate(context);
                break;
            case DvChartTemplateType.RadarLine:
                PrepareXYSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarLineTemplate(context);
                break;
            case DvChartTemplateType.Gauge:
                PrepareSingleValueSeries(context);
                ApplyGaugeTemplate(context);
                break;
            default:
                // Any DvChartTemplateType value without a case here throws, so a new template type
                // needs its own case.
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }

        // Formats are set only after the template has chosen the scales: a percent axis gets "p0",
        // any other scale gets an empty format.
        SetAxisFormat(context.AxisX);
        SetAxisFormat(context.AxisY);
        // Pointers and custom labels are cleared for every template type on this path.
        context.ClearPointers();
        context.ClearCustomLabels();
        return context;
    }

    /// <summary>
    /// Creates default template context.
    /// </summary>
    /// <param name="chart">The chart object.</param>
    /// <param name="plot">The plot object. Can be null.</param>
    /// <param name="axisX">The X axis object. Can be null.</param>
    /// <param name="axisY">The Y axis object. Can be null.</param>
    /// <param name="type">The selected chart type.</param>
    /// <param name="designer"> DvChartDesigner designer object. Can be null.</param>
    /// <returns>The chart template context that can be used to apply default template for new chart.</returns>
    public static ChartTemplateContext ApplyDefaultTemplate(
        Chart chart,
        Plot plot,
        Axis axisX,
        Axis axisY,
        PlotType type,
        DvChartDesigner designer = null)
    {
        // The original plot argument is read here, before CreateTemplateContext resets it, so plot
        // must not be null on this path even though CreateTemplateContext accepts null.
        var swapAxes = plot.Config.SwapAxes;
        // These flags are read from the incoming plot before CreateTemplateContext runs, because
        // the reset and the template methods overwrite the configuration they come from.
        var stacked = plot.Config.SeriesArrangement == Arrangement.Stacked;
        // Percent is true when any Y axis on the chart that lists this plot's name in its Plots
        // collection uses a percent scale.
        var percent = chart.PlotArea.Axes
            .Any(axis => axis.Type == AxisType.Y && axis.Plots.Contains(plot.Name) &&
                         axis.Scale == ValueScaleType.Percent);
        // The inner radius must be captured here, since ResetPlot replaces it with the default
        // Plot value.
        var innerRadius = plot.Config.InnerRadius;
        var context = CreateTemplateContext(chart, plot, axisX, axisY);

        // The template type is built from the PlotType name plus a suffix; for example
        // PlotType.Area with stacked and percent both true gives "AreaPercent", which parses to
        // DvChartTemplateType.AreaPercent.
        var templateType = BuildAppropriateTemplateType(type.ToString(), stacked, percent);
        // Unlike ApplyTemplate, this path also drops the color series field, action and legend
        // mode before the template runs.
        context.ClearColor();

        switch (type)
        {
            case PlotType.ClusteredBar:
                PrepareSingleValueSeries(context);
                ApplyBarTemplate(context, templateType);
                break;
            case PlotType.Line:
                PrepareXYSeries(context);
                ApplyLineTemplate(context, templateType);
                break;
            case PlotType.Pie:
                // A positive inner radius on the existing pie selects the doughnut name as the
                // prefix; a radius of zero selects the pie name.
                if (innerRadius > float.Epsilon)
                {
                    templateType = BuildAppropriateTemplateType(DvChartTemplateType.DoughnutStacked.ToString(), stacked,
                        false);
                }
                else
                {
                    templateType =
                        BuildAppropriateTemplateType(DvChartTemplateType.PieStacked.ToString(), stacked, false);
                }

                PrepareSingleValueSeries(context);
                ApplyPieTemplate(context, templateType);
                break;
            case PlotType.Area:
                PrepareSingleValueSeries(context);
                ApplyAreaTemplate(context, templateType);
                break;
            case PlotType.Pyramid:
                PrepareSingleValueSeries(context);
                templateType = BuildAppropriateTemplateType(DvChartTemplateType.PyramidStacked.ToString(), stacked,
                    percent);
                ApplyPyramidTemplate(context, templateType);
                break;
            case PlotType.Funnel:
                PrepareSingleValueSeries(context);
                templateType = BuildAppropriateTemplateType(DvChartTemplateType.FunnelStacked.ToString(), stacked,
                    percent);
                ApplyFunnelTemplate(context, templateType);
                break;
            case PlotType.Scatter:
                ApplyScatterTemplate(context);
                break;
            case PlotType.Bubble:
                PrepareXYSeries(context);
                ApplyBubbleTemplate(context);
                break;
            case PlotType.Gantt:
                PrepareMultiValueSeries(context, 2);
                ApplyGanttTemplate(context);
                break;
            case PlotType.Candlestick:
                PrepareMultiValueSeries(context, 4);
                ApplyCandlestickTemplate(context);
                break;
            case PlotType.HighLowClose:
            case PlotType.HighLowOpenClose:
                // The value count follows the plot type: three slots for HighLowClose, four for
                // HighLowOpenClose.
                PrepareMultiValueSeries(context,
                    type == PlotType.HighLowClose
                        ? 3
                        : 4);
                // The template method chooses HighLowClose only when templateType equals it; for
                // example an unstacked, non-percent HighLowClose plot builds "HighLowClose" and
                // keeps that type.
                ApplyHighLowOpenCloseTemplate(context, templateType);
                break;
            case PlotType.Spiral:
                PrepareSingleValueSeries(context);
                // BuildAppropriateTemplateType adds the arrangement suffix to the bare Spiral
                // name; a stacked, non-percent plot gives "SpiralStacked".
                templateType =
                    BuildAppropriateTemplateType(DvChartTemplateType.Spiral.ToString(), stacked, percent);
                ApplySpiralTemplate(context, templateType);
                break;
            case PlotType.Polar:
                PrepareSingleValueSeries(context);
                templateType = BuildAppropriateTemplateType(DvChartTemplateType.Polar.ToString(), stacked, percent);
                ApplyPolarTemplate(context, templateType);
                break;
            case PlotType.RadarArea:
                PrepareSingleValueSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarAreaTemplate(context);
                break;
            case PlotType.RadarBubble:
                PrepareXYSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarBubbleTemplate(context);
                break;
            case PlotType.RadarScatter:
                PrepareXYSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarScatterTemplate(context);
                break;
            case PlotType.RadarLine:
                PrepareXYSeries(context);
                SetUpRadarAxis(context.AxisX, context.AxisY);
                ApplyRadarLineTemplate(context);
                break;
            case PlotType.RangeArea:
                PrepareMultiValueSeries(context, 2);
                ApplyRangeAreaTemplate(context);
                break;
            case PlotType.RangeBar:
                PrepareMultiValueSeries(context, 2);
                ApplyRangeBarTemplate(context);
                break;
            case PlotType.RangeColumn:
                PrepareMultiValueSeries(context, 2);
                ApplyRangeColumnTemplate(context);
                break;
            case PlotType.Gauge:
                PrepareSingleValueSeries(context);
                ApplyGaugeTemplate(context);
                break;
            default:
                // PlotType values without their own case are rebuilt as a single-value plot and
                // given the column template.
                PrepareSingleValueSeries(context);
                ApplyColumnTemplate(context, templateType);
                break;
        }

        SetAxisFormat(context.AxisX);
        SetAxisFormat(context.AxisY);
        context.ClearPointers();
        context.ClearCustomLabels();
        // A designer's chart is the page model's DV chart: the designer applies the template this plot resolves to.
        designer?.SetTemplate(ResolveTemplateType(context.Plot, new[] { context.AxisY }));
        return context;
    }

    /// <summary>
    /// Builds set of parameters required to form chart type name. <see cref="DvChartTemplateType"/> can be used.
    /// </summary>
    /// <param name="prefix">Supported <see cref="PlotType"/> chart type.</param>
    /// <param name="isStacked">
    /// True - if the selected chart has stacked type.
    /// False - for standard view.
    /// </param>
    /// <param name="isPercent">
    /// True - if the axis Y has percent scale.
    /// False - for standart view.
    /// </param>
    /// <returns>Type that can be used as <see cref="DvChartTemplateType"/>.</returns>
    public static DvChartTemplateType BuildAppropriateTemplateType(string prefix, bool isStacked, bool isPercent)
    {
        // Any prefix beginning with the Spiral or Polar name is cut back to that bare name, so
        // "SpiralPercent" passed in becomes "Spiral" and its suffix is then chosen again from the
        // two flags.
        if (prefix.StartsWith(PlotType.Spiral.ToString()))
        {
            prefix = DvChartTemplateType.Spiral.ToString();
        }
        else if (prefix.StartsWith(PlotType.Polar.ToString()))
        {
            prefix = DvChartTemplateType.Polar.ToString();
        }

        var sb = new StringBuilder(prefix);
        // A suffix is added only when the prefix does not already end in one, and percent wins
        // over stacked: ("Area", true, true) gives "AreaPercent", ("Area", true, false) gives
        // "AreaStacked", ("Area", false, false) stays "Area".
        if (!prefix.EndsWith("Percent") && !prefix.EndsWith("Stacked"))
        {
            if (isPercent)
            {
                sb.Append("Percent");
            }
            else if (isStacked)
            {
                sb.Append("Stacked");
            }
        }

        // Enum.TryParse is tried on the suffixed name first, then on the bare prefix, so a suffix
        // that names no template member falls back to the plain type; if neither name parses the
        // result is Column. The parse is case-sensitive.
        if (!Enum.TryParse(sb.ToString(), out DvChartTemplateType templateType) &&
            !Enum.TryParse(prefix, out templateType))
        {
            templateType = DvChartTemplateType.Column;
        }

        return templateType;
    }

    /// <summary>
    /// Clears chart's design objects.
    /// </summary>
    /// <param name="chart">The chart object.</param>
    /// <param name="plot">Plot object. Can be null.</param>
    /// <param name="axisX">Axis X object. Can be null.</param>
    /// <param name="axisY">Axis Y object. Can be null.</param>
    /// <param name="designer"> DvChartDesigner designer object. Can be null.</param>
    /// <returns><see cref="ChartTemplateContext"/> object that can be used to update chart's design.</returns>
    public static ChartTemplateContext ClearTemplate(
        Chart chart,
        Plot plot,
        Axis axisX,
        Axis axisY,
        DvChartDesigner designer = null)
    {
        // A designer's chart is the page model's DV chart: the kept TemplateManager clears the designer's selected plot
        // and its axes, through the designer.
        if (designer != null)
        {
            // The designer's selected plot may be null, and the axis search then looks for axes
            // whose Plots collection contains a null name.
            var dvPlot = designer.SelectedPlot?.Component;
            var dvAxes = designer.ReportItem.PlotArea.Axes.Where(axis => axis.Plots.Contains(dvPlot?.Name)).ToList();
            // The first X axis and the first Y axis bound to the selected plot are passed on;
            // either may be null when no such axis exists. Afterwards this method still clears the
            // definition objects given as arguments.
            UI.TemplateManager.ClearTemplate(designer.ReportItem, dvPlot, dvAxes.FirstOrDefault(axis => axis.Type == global::GrapeCity.DataVisualization.Options.AxisType.X),
                dvAxes.FirstOrDefault(axis => axis.Type == global::GrapeCity.DataVisualization.Options.AxisType.Y), designer);
        }
        // After the reset, the category groupings, color series, series groupings, shape and size
        // series are cleared, and finally every data series is removed, so the plot keeps no data
        // bindings.
        var context = CreateTemplateContext(chart, plot, axisX, axisY);
        context.ClearCategory();
        context.ClearColor();
        context.ClearSeriesGroupings();
        context.ClearShapes();
        context.ClearSizes();
        context.ClearDataSeries();
        // CreateTemplateContext has already reset both axes to a linear scale, so on this path
        // both formats end up empty.
        SetAxisFormat(context.AxisX);
        SetAxisFormat(context.AxisY);
        return context;
    }

    private static ChartTemplateContext CreateTemplateContext(
        Chart chart,
        Plot plot,
        Axis axisX,
        Axis axisY)
    {
        // An existing plot is reset in place and reused; only a null plot is replaced by a new Bar
        // plot named Plot1.
        plot = plot?.ResetPlot() ?? CreatePlot();
        // New axes are bound to plot.Name, so an axis created here for a new plot lists "Plot1" in
        // its Plots collection.
        axisX = axisX?.ResetAxis() ?? CreateAxis(chart, AxisXTitle, AxisType.X, plot.Name);
        axisY = axisY?.ResetAxis() ?? CreateAxis(chart, AxisYTitle, AxisType.Y, plot.Name);

        // The Y axis starts with a solid major grid and the X axis with none; the radar, spiral,
        // high-low and gauge templates change these afterwards.
        axisY.MajorGrid = true;
        axisY.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
        axisX.MajorGrid = false;
        // ResetPlot does not change the plot type, so this tests the previous type: a plot that
        // was a gauge loses its Gauge color legend mode here, and ApplyGaugeTemplate sets it again
        // only if the new template is also a gauge.
        if (plot.Type == PlotType.Gauge)
        {
            plot.ColorSeries.Mode = LegendMode.None;
        }

        return new ChartTemplateContext(plot, axisX, axisY);
    }

    /// <summary>
    /// Creates a new chart wizard context.
    /// </summary>
    /// <param name="chart">The chart object.</param>
    /// <param name="designer">The DvChartDesigner object.</param>
    /// <returns>The <see cref="ChartWizardContext"/> object.</returns>
    public static ChartWizardContext CreateWizardContext(Chart chart, DvChartDesigner designer)
    {
        var plot = CreatePlot();
        CreateAxis(chart, AxisXTitle, AxisType.X, plot.Name);
        CreateAxis(chart, AxisYTitle, AxisType.Y, plot.Name);
        return new ChartWizardContext(designer);
    }

    /// <summary>
    /// Plot types whose series use the two-slot layout that PrepareXYSeries builds, with slot 0 for
    /// X and slot 1 for Y; PrepareSingleValueSeries uses this test to detect that layout.
    /// </summary>
    private static bool IsXYChart(PlotType type)
    {
        return type switch
        {
            PlotType.Scatter => true,
            PlotType.RadarScatter => true,
            PlotType.Bubble => true,
            PlotType.RadarBubble => true,
            PlotType.Line => true,
            PlotType.RadarLine => true,
            _ => false
        };
    }

    /// <summary>
    /// Columns use PlotType.Bar without swapped axes; ResolveTemplateType maps an unswapped Bar
    /// plot back to the column family.
    /// </summary>
    private static void ApplyColumnTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        context.Plot.Type = PlotType.Bar;
        context.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Column
            ? Arrangement.Clustered
            : Arrangement.Stacked;

        context.AxisY.Scale = type == DvChartTemplateType.ColumnPercent
            ? ValueScaleType.Percent
            : ValueScaleType.Linear;

        // Labels that are switched off are raised to NoOverlay, while any other overlapping-label
        // setting the user chose is left as it is; every template method except ClearTemplate
        // repeats this step.
        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        // Column charts have no use for marker shapes or sizes, so both the shape and the size
        // series are cleared.
        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyRangeColumnTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.RangeColumn;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    /// <summary>
    /// Radar plots show major grids on both axes, hide the X axis line and draw the X grid solid.
    /// </summary>
    private static void SetUpRadarAxis(Axis axisX, Axis axisY)
    {
        axisY.MajorGrid = true;
        axisX.MajorGrid = true;
        axisX.AxisLine = false;
        axisX.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
    }

    private static void ApplyBarTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        // Horizontal bars are ClusteredBar plots with SwapAxes set; that pairing is what
        // ResolveTemplateType reads back as the Bar family.
        context.Plot.Type = PlotType.ClusteredBar;
        context.Plot.Config.SwapAxes = true;
        // Only plain Bar clusters its series; BarStacked and BarPercent both stack them.
        context.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Bar
            ? Arrangement.Clustered
            : Arrangement.Stacked;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.AxisY.Scale = type == DvChartTemplateType.BarPercent
            ? ValueScaleType.Percent
            : ValueScaleType.Linear;
        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyRangeBarTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.RangeBar;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        // Range bars are range columns laid out horizontally through swapped axes.
        context.Plot.Config.SwapAxes = true;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyLineTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        context.Plot.Type = PlotType.Line;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        // Every line series shows markers and a solid border, and the border color is emptied so
        // the series' own color is not overridden by a fixed border color.
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Marker.Visible = true;
            x.Style.BorderStyle.Default = SolidBorderStyle;
            x.Style.BorderColor.Default = ExpressionInfo.EmptyString;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        // LineSmooth draws curved segments; every other type given here draws straight segments.
        context.Plot.Config.LineAspect = type == DvChartTemplateType.LineSmooth
            ? LineAspect.Curve
            : LineAspect.Straight;
        context.AxisY.Scale = type == DvChartTemplateType.ColumnPercent
            ? ValueScaleType.Percent
            : ValueScaleType.Linear;
    }

    private static void ApplyAreaTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        context.Plot.Type = PlotType.Area;
        // Only plain Area clusters its series; AreaStacked and AreaPercent stack them, and only
        // AreaPercent gets a percent Y scale.
        context.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Area
            ? Arrangement.Clustered
            : Arrangement.Stacked;
        context.AxisY.Scale = type == DvChartTemplateType.AreaPercent
            ? ValueScaleType.Percent
            : ValueScaleType.Linear;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyRangeAreaTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.RangeArea;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyPieTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        // Pie and Doughnut cluster their series, while PieStacked and DoughnutStacked stack them.
        var arrangement = type == DvChartTemplateType.Pie || type == DvChartTemplateType.Doughnut
            ? Arrangement.Clustered
            : Arrangement.Stacked;

        context.Plot.Type = PlotType.Pie;
        context.Plot.Config.SwapAxes = false;
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Config.AxisMode = AxisMode.Cartesian;
        // Doughnuts get an inner radius of 0.5 and pies 0; ResolveTemplateType treats any nonzero
        // inner radius as a doughnut.
        context.Plot.Config.InnerRadius = type == DvChartTemplateType.Doughnut ||
                                          type == DvChartTemplateType.DoughnutStacked
            ? 0.5
            : 0;
        context.Plot.Config.SeriesArrangement = arrangement;
        // Stacked pies and doughnuts switch both axes to a percent scale; clustered ones keep both
        // linear.
        context.AxisX.Scale = arrangement == Arrangement.Stacked ? ValueScaleType.Percent : ValueScaleType.Linear;
        context.AxisY.Scale = arrangement == Arrangement.Stacked ? ValueScaleType.Percent : ValueScaleType.Linear;
        context.AxisX.Position = AxisPosition.Center;
        // These bar settings match the values ResetPlot writes, except that Width here is 1.0
        // instead of 0.55.
        context.Plot.Config.Bar.BottomWidth = 0.55;
        context.Plot.Config.Bar.NeckHeight = 1.0;
        context.Plot.Config.Bar.TopWidth = 0.55;
        context.Plot.Config.Bar.Overlap = 0;
        context.Plot.Config.Bar.Width = 1.0;
        // When the plot has no series groupings, series-based color legend modes (Series,
        // ManySeries) are switched off; other modes are left alone.
        if (context.Plot.SeriesGroupings.Count == 0)
        {
            if (context.Plot.ColorSeries.Mode == LegendMode.ManySeries ||
                context.Plot.ColorSeries.Mode == LegendMode.Series)
            {
                context.ApplyColorLegendMode(LegendMode.None);
            }
        }

        // Category groupings are removed for pies, as they are for pyramids, funnels and gauges.
        context.ClearCategory();
        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplySpiralTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Config.AxisMode = AxisMode.Cartesian;
        context.Plot.Type = PlotType.Spiral;
        // Only plain Spiral clusters its series; SpiralStacked and SpiralPercent stack them.
        context.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Spiral
            ? Arrangement.Clustered
            : Arrangement.Stacked;
        // Spiral plots hide the Y grid and show a solid X grid.
        context.AxisY.MajorGridStyle.BorderStyle.Default = "None";
        context.AxisX.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
        context.AxisX.MajorGrid = true;
        context.AxisY.Scale = type == DvChartTemplateType.SpiralPercent
            ? ValueScaleType.Percent
            : ValueScaleType.Linear;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyPolarTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Config.AxisMode = AxisMode.Cartesian;
        context.Plot.Type = PlotType.Polar;
        // Polar plots set SwapAxes, as the radar templates do.
        context.Plot.Config.SwapAxes = true;
        context.Plot.Config.SeriesArrangement = type == DvChartTemplateType.Polar
            ? Arrangement.Clustered
            : Arrangement.Stacked;
        context.AxisY.Scale = type == DvChartTemplateType.PolarPercent
            ? ValueScaleType.Percent
            : ValueScaleType.Linear;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyPyramidTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        // Plain Pyramid clusters; PyramidStacked stacks and switches both axes to a percent scale.
        var arrangement = type == DvChartTemplateType.Pyramid
            ? Arrangement.Clustered
            : Arrangement.Stacked;

        context.Plot.Type = PlotType.Pyramid;
        context.Plot.Config.SeriesArrangement = arrangement;
        context.AxisX.Scale = arrangement == Arrangement.Stacked ? ValueScaleType.Percent : ValueScaleType.Linear;
        context.AxisY.Scale = arrangement == Arrangement.Stacked ? ValueScaleType.Percent : ValueScaleType.Linear;
        // Pyramid bar shape: bottom width 0.9, with neck height, top width, overlap and width all
        // 0.
        context.Plot.Config.Bar.BottomWidth = 0.9;
        context.Plot.Config.Bar.NeckHeight = 0;
        context.Plot.Config.Bar.TopWidth = 0;
        context.Plot.Config.Bar.Overlap = 0;
        context.Plot.Config.Bar.Width = 0;
        // The same legend rule as pies: without series groupings, series-based color legend modes
        // are switched off.
        if (context.Plot.SeriesGroupings.Count == 0)
        {
            if (context.Plot.ColorSeries.Mode == LegendMode.ManySeries ||
                context.Plot.ColorSeries.Mode == LegendMode.Series)
            {
                context.ApplyColorLegendMode(LegendMode.None);
            }
        }

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearCategory();
        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyFunnelTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        // Plain Funnel clusters; FunnelStacked stacks and switches both axes to a percent scale.
        var arrangement = type == DvChartTemplateType.Funnel
            ? Arrangement.Clustered
            : Arrangement.Stacked;

        context.Plot.Type = PlotType.Funnel;
        context.Plot.Config.SeriesArrangement = arrangement;
        context.AxisX.Scale = arrangement == Arrangement.Stacked ? ValueScaleType.Percent : ValueScaleType.Linear;
        context.AxisY.Scale = arrangement == Arrangement.Stacked ? ValueScaleType.Percent : ValueScaleType.Linear;
        // Funnel bar shape: top width 0.9, bottom width 0.3, width 0.9, with no neck height and no
        // overlap.
        context.Plot.Config.Bar.BottomWidth = 0.3;
        context.Plot.Config.Bar.NeckHeight = 0;
        context.Plot.Config.Bar.TopWidth = 0.9;
        context.Plot.Config.Bar.Overlap = 0;
        context.Plot.Config.Bar.Width = 0.9;
        if (context.Plot.SeriesGroupings.Count == 0)
        {
            if (context.Plot.ColorSeries.Mode == LegendMode.ManySeries ||
                context.Plot.ColorSeries.Mode == LegendMode.Series)
            {
                context.ApplyColorLegendMode(LegendMode.None);
            }
        }

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearCategory();
        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyBubbleTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.Bubble;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        // Bubble series use visible circle markers at 0.7 opacity for fill, marker and marker
        // border; ResetPlot sets these back to 1 when another template is applied.
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Marker.Visible = true;
            x.Marker.Shape = MarkerShape.Circle;
            x.Opacity = 0.7;
            x.Marker.Opacity = 0.7;
            x.Marker.BorderOpacity = 0.7;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        // Only shapes are cleared; the size series stays, since bubble charts encode a value in
        // marker size.
        context.ClearShapes();
    }

    private static void ApplyScatterTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.Scatter;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;

        // Scatter series only need their markers made visible; their values are left untouched.
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Marker.Visible = true;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyGanttTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.Gantt;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        // Gantt bars run horizontally through swapped axes.
        context.Plot.Config.SwapAxes = true;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyCandlestickTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.Candlestick;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;

        // Each candlestick series gets a solid border, and the Y axis line is drawn solid.
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Style.BorderStyle.Default = SolidBorderStyle;
        });

        context.AxisY.LineStyle.BorderStyle.Default = SolidBorderStyle;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        // Reference band overlays, series groupings and the color series are all removed for
        // candlesticks, as they are for the high-low templates.
        context.ClearReferenceBands();
        context.ClearShapes();
        context.ClearSizes();
        context.ClearSeriesGroupings();
        context.ClearColor();
    }

    private static void ApplyHighLowOpenCloseTemplate(ChartTemplateContext context, DvChartTemplateType type)
    {
        // Only HighLowClose selects the three-value plot type; any other type given here produces
        // HighLowOpenClose.
        context.Plot.Type = type == DvChartTemplateType.HighLowClose ? PlotType.HighLowClose : PlotType.HighLowOpenClose;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;

        context.Plot.DataSeries.ForEach(x =>
        {
            x.Style.BorderStyle.Default = SolidBorderStyle;
        });

        // High-low charts turn off the Y major grid that CreateTemplateContext switched on.
        context.AxisY.MajorGrid = false;
        context.AxisY.LineStyle.BorderStyle.Default = SolidBorderStyle;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearReferenceBands();
        context.ClearShapes();
        context.ClearSizes();
        context.ClearSeriesGroupings();
        context.ClearColor();
    }

    private static void ApplyRadarAreaTemplate(ChartTemplateContext context)
    {
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Type = PlotType.RadarArea;
        context.Plot.Config.SwapAxes = true;
        // Radar area plots use Polygon axis mode with swapped axes and a full 360 degree sweep;
        // their series fills are drawn at 0.7 opacity.
        context.Plot.Config.AxisMode = AxisMode.Polygon;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Opacity = 0.7;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearShapes();
        context.ClearSizes();
    }

    private static void ApplyRadarBubbleTemplate(ChartTemplateContext context)
    {
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Type = PlotType.RadarBubble;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        // Radar bubbles combine the polygon radar axes with the bubble styling: visible markers at
        // 0.7 opacity.
        context.Plot.Config.AxisMode = AxisMode.Polygon;
        context.Plot.Config.SwapAxes = true;
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Marker.Visible = true;
            x.Opacity = 0.7;
            x.Marker.Opacity = 0.7;
            x.Marker.BorderOpacity = 0.7;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        // As with plain bubbles, only shapes are cleared and the size series is kept.
        context.ClearShapes();
    }

    private static void ApplyRadarLineTemplate(ChartTemplateContext context)
    {
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Type = PlotType.RadarLine;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        context.Plot.Config.SwapAxes = true;
        context.Plot.Config.AxisMode = AxisMode.Polygon;
        // Radar lines get the same series styling as ApplyLineTemplate: solid border, emptied
        // border color and visible markers.
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Style.BorderStyle.Default = SolidBorderStyle;
            x.Style.BorderColor.Default = ExpressionInfo.EmptyString;
            x.Marker.Visible = true;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }
    }

    private static void ApplyRadarScatterTemplate(ChartTemplateContext context)
    {
        context.Plot.Config.StartAngle = 0;
        context.Plot.Config.Sweep = 360;
        context.Plot.Type = PlotType.RadarScatter;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        context.Plot.Config.SwapAxes = true;
        context.Plot.Config.AxisMode = AxisMode.Polygon;
        // Radar scatter series show markers with a solid border.
        context.Plot.DataSeries.ForEach(x =>
        {
            x.Marker.Visible = true;
            x.Style.BorderStyle.Default = SolidBorderStyle;
        });

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        // Only sizes are cleared here; the shape series is kept.
        context.ClearSizes();
    }

    private static void ApplyGaugeTemplate(ChartTemplateContext context)
    {
        context.Plot.Type = PlotType.Gauge;
        context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
        context.Plot.Config.SwapAxes = false;
        context.Plot.Config.AxisMode = AxisMode.Cartesian;
        // The gauge arc starts at -45 degrees and sweeps 270 degrees, and an inner radius of 0.8
        // leaves a thin ring.
        context.Plot.Config.StartAngle = -45;
        context.Plot.Config.Sweep = 270;
        context.Plot.Config.InnerRadius = 0.8;
        context.Plot.Config.Bar.Overlap = 1.0;
        // The color series is hidden and both axis titles are emptied; ResetPlot makes the color
        // series visible again when another template is applied later.
        context.Plot.ColorSeries.Hidden = true;
        // The Y axis moves to the Right position and keeps its axis line, while the X axis line
        // and both axes' grids are turned off.
        context.AxisY.Position = AxisPosition.Right;
        context.AxisY.MinorGrid = false;
        context.AxisY.MajorGrid = false;
        context.AxisY.AxisLine = true;
        context.AxisX.MinorGrid = false;
        context.AxisX.MajorGrid = false;
        context.AxisX.AxisLine = false;
        context.AxisX.Title = string.Empty;
        context.AxisY.Title = string.Empty;

        if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Off)
        {
            context.Plot.Config.OverlappingLabels = OverlappingLabels.NoOverlay;
        }

        context.ClearCategory();
        context.ClearSeriesGroupings();
        // The Gauge legend mode is applied after the category groupings and series groupings are
        // removed.
        context.ApplyColorLegendMode(LegendMode.Gauge);
        context.ClearSizes();
        context.ClearShapes();
    }

    /// <summary>
    /// Resolves the template type of a chart given by <see cref="DvChartDesigner"/>.
    /// </summary>
    /// <param name="chartDesigner">The DV chart designer object.</param>
    public static DvChartTemplateType ResolveCurrentTemplateType(DvChartDesigner chartDesigner)
    {
        // The designer's chart is the page model's DV chart (the kept designers are the DV set): the kept
        // TemplateManager resolves its selected plot with the value axes bound to it.
        return UI.TemplateManager.ResolveCurrentTemplateType(chartDesigner);
    }

    /// <summary>
    /// Resolves the template type of a chart given by <see cref="Plot"/> and <see cref="Axis"/> components.
    /// </summary>
    public static DvChartTemplateType ResolveTemplateType(Plot plot, IEnumerable<Axis> yAxes)
    {
        // With no plot to inspect, the result is Column, which is also the fallback for unlisted
        // plot types.
        if (plot == null)
        {
            return DvChartTemplateType.Column;
        }

        var stacked = plot.Config.SeriesArrangement == Arrangement.Stacked;
        // Percent counts only on a stacked plot: a stacked Area with any percent Y axis gives
        // AreaPercent, while a clustered Area with the same axis gives plain Area.
        var percent = stacked && yAxes.Any(axis => axis.Scale == ValueScaleType.Percent);
        var swapAxes = plot.Config.SwapAxes;
        switch (plot.Type)
        {
            case PlotType.Area:
                return percent ? DvChartTemplateType.AreaPercent :
                    stacked ? DvChartTemplateType.AreaStacked : DvChartTemplateType.Area;
            case PlotType.Polar:
                return percent ? DvChartTemplateType.PolarPercent : stacked
                    ? DvChartTemplateType.PolarStacked
                    : DvChartTemplateType.Polar;
            case PlotType.Spiral:
                return percent ? DvChartTemplateType.SpiralPercent : stacked
                    ? DvChartTemplateType.SpiralStacked
                    : DvChartTemplateType.Spiral;
            // Bar and ClusteredBar are told apart only by SwapAxes: unswapped maps to the column
            // family, swapped to the bar family.
            case PlotType.Bar:
            case PlotType.ClusteredBar:
                if (!swapAxes)
                    return percent ? DvChartTemplateType.ColumnPercent :
                        stacked ? DvChartTemplateType.ColumnStacked : DvChartTemplateType.Column;
                return percent ? DvChartTemplateType.BarPercent :
                    stacked ? DvChartTemplateType.BarStacked : DvChartTemplateType.Bar;
            case PlotType.Line:
                // Any line aspect other than Curve, including its default value, maps to plain
                // Line.
                return plot.Config.LineAspect != LineAspect.Curve
                    ? DvChartTemplateType.Line
                    : DvChartTemplateType.LineSmooth;
            case PlotType.RadarLine:
                return DvChartTemplateType.RadarLine;
            case PlotType.RadarArea:
                return DvChartTemplateType.RadarArea;
            case PlotType.RadarScatter:
                return DvChartTemplateType.RadarScatter;
            case PlotType.RadarBubble:
                return DvChartTemplateType.RadarBubble;
            case PlotType.Gantt:
                return DvChartTemplateType.Gantt;
            case PlotType.HighLowClose:
                return DvChartTemplateType.HighLowClose;
            case PlotType.HighLowOpenClose:
                return DvChartTemplateType.HighLowOpenClose;
            case PlotType.Candlestick:
                return DvChartTemplateType.Candlestick;
            case PlotType.Pyramid:
                // Pyramids and funnels have no percent variant, so only the stacked flag is
                // checked.
                return stacked ? DvChartTemplateType.PyramidStacked : DvChartTemplateType.Pyramid;
            case PlotType.Funnel:
                return stacked ? DvChartTemplateType.FunnelStacked : DvChartTemplateType.Funnel;
            case PlotType.Bubble:
                return DvChartTemplateType.Bubble;
            case PlotType.Scatter:
                return DvChartTemplateType.Scatter;
            case PlotType.Pie:
                // Any nonzero inner radius, including a negative one, maps to the doughnut family.
                if (plot.Config.InnerRadius != 0)
                {
                    return stacked ? DvChartTemplateType.DoughnutStacked : DvChartTemplateType.Doughnut;
                }

                return stacked ? DvChartTemplateType.PieStacked : DvChartTemplateType.Pie;
            case PlotType.RangeArea:
                return DvChartTemplateType.RangeArea;
            case PlotType.RangeBar:
                return DvChartTemplateType.RangeBar;
            case PlotType.RangeColumn:
                return DvChartTemplateType.RangeColumn;
            case PlotType.Gauge:
                return DvChartTemplateType.Gauge;
            default:
                return DvChartTemplateType.Column;
        }
    }

    /// <summary>
    /// Checks whether chart can has subtypes.
    /// </summary>
    /// <param name="type">The <see cref="DvChartTemplateType"/> value.</param>
    /// <returns>True if the chart type has subtypes; otherwise, false.</returns>
    public static bool HasSubTypes(DvChartTemplateType type)
    {
        // Pie, doughnut, pyramid and funnel types report no subtypes, even though stacked versions
        // of them exist.
        if (type is DvChartTemplateType.PyramidStacked or DvChartTemplateType.Pyramid or DvChartTemplateType.PieStacked
            or DvChartTemplateType.Pie or DvChartTemplateType.FunnelStacked or DvChartTemplateType.Funnel
            or DvChartTemplateType.DoughnutStacked or DvChartTemplateType.Doughnut)
        {
            return false;
        }

        // Any type whose name already contains Stacked or Percent is treated as part of a subtype
        // family.
        if (type.ToString().Contains("Stacked") || type.ToString().Contains("Percent"))
        {
            return true;
        }

        // For a plain type, subtypes exist when appending "Stacked" names a template member; for
        // example Area gives "AreaStacked", which parses.
        var stackedTypeString = type + "Stacked";
        if (Enum.TryParse(stackedTypeString, out DvChartTemplateType _))
        {
            return true;
        }

        return false;
    }

    #region Default Template

    /// <summary>
    /// Builds a linear axis with no tick marks and a solid axis line, bound to plotName through its
    /// Plots collection; the axis is returned and not added to chart here.
    /// </summary>
    internal static Axis CreateAxis(Chart chart, string title, AxisType type, string plotName)
    {
        var axis = new Axis
        {
            Type = type,
            Title = title,
            MajorTicks = TickMark.None,
            MinorTicks = TickMark.None,
            Plots = new Collection<string>
            {
                plotName
            },
            Scale = ValueScaleType.Linear,
            LineStyle =
            {
                BorderStyle =
                {
                    Default = SolidBorderStyle
                }
            }
        };
        return axis;
    }

    /// <summary>
    /// New plots are Bar plots named Plot1, matching the name that CreateTemplateContext passes to
    /// new axes.
    /// </summary>
    private static Plot CreatePlot()
    {
        var plot = new Plot
        {
            Name = PlotName,
            Type = PlotType.Bar
        };
        return plot;
    }

    private static Plot ResetPlot(this Plot plot)
    {
        // A fresh Plot and DataSeries supply the default values; only axis mode, swap axes, line
        // aspect and inner radius are copied from them, while plot type, series arrangement,
        // overlapping labels and groupings are left as they were.
        Plot defaultPlot = new Plot();
        var defaultSeries = new DataSeries();

        plot.Config.AxisMode = defaultPlot.Config.AxisMode;
        plot.Config.SwapAxes = defaultPlot.Config.SwapAxes;
        plot.Config.LineAspect = defaultPlot.Config.LineAspect;
        plot.Config.InnerRadius = defaultPlot.Config.InnerRadius;
        // Bar shape values are restored to fixed numbers: 0.55 for bottom width, top width and
        // width, a neck height of 1.0 and no overlap.
        plot.Config.Bar.BottomWidth = 0.55;
        plot.Config.Bar.NeckHeight = 1.0;
        plot.Config.Bar.Overlap = 0;
        plot.Config.Bar.TopWidth = 0.55;
        plot.Config.Bar.Width = 0.55;
        plot.ColorSeries.Hidden = false;

        // Every series is returned to full opacity, the default marker shape and the default
        // border style, and its border color is emptied, which undoes the bubble, radar and line
        // styling.
        plot.DataSeries.ForEach(x =>
        {
            x.Opacity = 1;
            x.Marker.Opacity = 1;
            x.Marker.BorderOpacity = 1;
            x.Marker.Shape = defaultSeries.Marker.Shape;
            x.Style.BorderStyle.Default = defaultSeries.Style.BorderStyle.Default;
            x.Style.BorderColor.Default = ExpressionInfo.EmptyString;
        });
        // The same instance is returned so that CreateTemplateContext can chain the reset with a
        // null fallback.
        return plot;
    }

    private static void SetAxisFormat(Axis axis)
    {
        if (axis.Scale == ValueScaleType.Percent)
        {
            // "p0" is the standard .NET percent format with no decimals, so an axis value of 0.25
            // is shown as 25 % (spacing depends on the culture).
            axis.Format = "p0";
        }
        else
        {
            axis.Format = string.Empty;
        }
    }

    /// <summary>
    /// Only scale, position and axis line are reset here; CreateTemplateContext sets the grids
    /// right after this call, and titles and tick marks are kept.
    /// </summary>
    private static Axis ResetAxis(this Axis axis)
    {
        axis.Scale = ValueScaleType.Linear;
        axis.Position = AxisPosition.Left;
        axis.AxisLine = true;
        return axis;
    }

    #endregion

    #region XY Series Logic

    private static void PrepareXYSeries(ChartTemplateContext context)
    {
        // index follows the series' position in DataSeries, since the ChartTemplateContext methods
        // address series by index.
        var index = 0;
        foreach (var series in context.Plot.DataSeries)
        {
            var values = series.Values;
            if (values.Count == 0)
            {
                // An empty series gets a blank X slot and a placeholder Y value named after its
                // position; the third series (index 2) gets "YValue2".
                context.AddValues(new Collection<DataValue>
                {
                    new DataValue(),
                    new DataValue { Value = $"YValue{index}" }
                }, index);
            }
            else if (values.Count == 1)
            {
                // The existing value is captured before ClearValues empties the list, then put
                // back in slot 1 behind a blank X value. Series that already hold two or more
                // values are not changed.
                var value = values[0];
                context.ClearValues(index);
                context.AddValues(new Collection<DataValue>
                {
                    new DataValue(),
                    value,
                }, index);
            }

            index++;
        }
    }

    #endregion

    #region Single Value Logic

    private static void PrepareSingleValueSeries(ChartTemplateContext context)
    {
        var isXYChart = IsXYChart(context.Plot.Type);
        var index = 0;
        foreach (var series in context.Plot.DataSeries)
        {
            var values = series.Values;
            // For XY plot types with a non-empty second value, the first value (the X slot) is
            // removed so that the Y value becomes the one kept below.
            if (isXYChart && values.Count > 1 && !values[1].Value.IsNullOrEmpty())
            {
                context.RemoveValuesAt(index, 0);
            }

            if (values.Count == 0)
            {
                // An empty series gets one placeholder value named after its position, for example
                // "Series0" for the first series.
                context.AddValues(new Collection<DataValue>
                {
                    new DataValue { Value = $"Series{index}" }
                }, index);
            }
            else
            {
                // The first non-empty value is kept and all others dropped; for example [blank,
                // "=Fields!Sales"] becomes ["=Fields!Sales"], and a series whose values are all
                // empty gets "Series{index}".
                var value = values.Where(x => !x.Value.IsNullOrEmpty()).FirstOrDefault() ?? new DataValue() { Value = $"Series{index}" };
                context.ClearValues(index);
                context.AddValues(new List<DataValue>
                {
                    value
                }, index);
            }

            index++;
        }
    }

    #endregion

    #region Multi Value Logic

    private static void PrepareMultiValueSeries(ChartTemplateContext context, int minCount)
    {
        var index = 0;
        foreach (var series in context.Plot.DataSeries)
        {
            var values = series.Values;
            // Series with null or empty values are skipped, so they get no multi-value layout at
            // all.
            if (values != null && values.Count > 0)
            {
                // The existing values are read into a new collection before the series is cleared,
                // so each old value can land in the matching new slot.
                var multipleValues = CreateMultipleValues(context.Plot.Type, values, index, minCount);
                context.ClearValues(index);
                context.AddValues(multipleValues, index);
            }

            index++;
        }
    }

    private static Collection<DataValue> CreateMultipleValues(
        PlotType type,
        DataValueCollection dataValues,
        int seriesIndex,
        int minCount)
    {
        var values = new Collection<DataValue>();
        // Two slots: Lower and Upper. For series 1 holding only ["=A"], the result is Lower with
        // value "=A" and Upper with caption and value "Upper1", because no second value exists.
        if (minCount == 2)
        {
            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 0, $"Lower{seriesIndex}"),
                Value = GetValueExpression(dataValues, 0, $"Lower{seriesIndex}")
            });

            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 1, $"Upper{seriesIndex}"),
                Value = GetValueExpression(dataValues, 1, $"Upper{seriesIndex}")
            });
        }

        // Four slots: High, Low, Open, Close. High and Low fall back to named placeholders, while
        // Open and Close fall back to an empty expression for the value and keep a named caption.
        if (minCount == 4)
        {
            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 0, $"High{seriesIndex}"),
                Value = GetValueExpression(dataValues, 0, $"High{seriesIndex}")
            });

            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 1, $"Low{seriesIndex}"),
                Value = GetValueExpression(dataValues, 1, $"Low{seriesIndex}")
            });
            // The Open value defaults to an empty expression rather than a name, so the slot
            // exists but is unbound until the user sets a field.
            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 2, $"Open{seriesIndex}"),
                Value = GetValueExpression(dataValues, 2, ExpressionInfo.EmptyString)
            });
            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 3, $"Close{seriesIndex}"),
                Value = GetValueExpression(dataValues, 3, ExpressionInfo.EmptyString)
            });
        }

        // Three slots: High, Low, Close, with Close taking the empty-expression default like Open
        // and Close above. A minCount other than 2, 3 or 4 yields an empty collection; callers
        // here pass only those three values.
        if (minCount == 3)
        {
            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 0, $"High{seriesIndex}"),
                Value = GetValueExpression(dataValues, 0, $"High{seriesIndex}")
            });

            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 1, $"Low{seriesIndex}"),
                Value = GetValueExpression(dataValues, 1, $"Low{seriesIndex}")
            });
            values.Add(new DataValue
            {
                Caption = GetCaptionExpression(dataValues, 2, $"Close{seriesIndex}"),
                Value = GetValueExpression(dataValues, 2, ExpressionInfo.EmptyString)
            });
        }

        return values;
    }

    private static ExpressionInfo GetCaptionExpression(
        DataValueCollection dataValues,
        int index,
        string defaultCaption = null)
    {
        // A missing element or a null caption yields the default; the check below also turns an
        // empty-string caption into the default, so existing captions survive only when they hold
        // text.
        var caption = dataValues.ElementAtOrDefault(index)?.Caption ?? defaultCaption;
        if (!caption.IsEmptyString)
        {
            return caption;
        }

        return defaultCaption;
    }

    private static ExpressionInfo GetValueExpression(
        DataValueCollection dataValues,
        int index,
        ExpressionInfo defaultValue)
    {
        // Same rule as the caption: an existing value is kept only when it is present, non-null
        // and not the empty string; otherwise the default is returned.
        var value = dataValues.ElementAtOrDefault(index)?.Value ?? defaultValue;
        if (!value.IsEmptyString)
        {
            return value;
        }

        return defaultValue;
    }

    #endregion

    /// <summary>
    /// Pairs a plot with its X and Y axes; every method edits that plot in place, and the template
    /// methods change the axis properties directly through AxisX and AxisY.
    /// </summary>
    internal class ChartTemplateContext
    {
        /// <summary>
        /// The context edits the definition model's plot directly: a designer's chart is the page model's DV chart
        /// (the kept designers are the DV set), whose template the kept TemplateManager applies (see ApplyTemplate).
        /// </summary>
        public ChartTemplateContext(Plot plot, Axis axisX, Axis axisY)
        {
            Plot = plot;
            AxisX = axisX;
            AxisY = axisY;
        }

        public Plot Plot { get; }

        public Axis AxisX { get; }

        public Axis AxisY { get; }

        public void ClearShapes()
        {
            // A shape series is cleared by giving it a new empty action, an empty field expression
            // and no legend; ClearSizes and ClearColor apply the same three steps to their own
            // series.
            Plot.ShapeSeries.Action = new PageReportModel.Action();
            Plot.ShapeSeries.Field = ExpressionInfo.EmptyString;
            Plot.ShapeSeries.Mode = LegendMode.None;
        }

        public void ClearSizes()
        {
            Plot.SizeSeries.Action = new PageReportModel.Action();
            Plot.SizeSeries.Field = ExpressionInfo.EmptyString;
            Plot.SizeSeries.Mode = LegendMode.None;
        }

        public void ClearColor()
        {
            Plot.ColorSeries.Action = new PageReportModel.Action();
            Plot.ColorSeries.Field = ExpressionInfo.EmptyString;
            Plot.ColorSeries.Mode = LegendMode.None;
        }

        public void ClearSeriesGroupings()
        {
            // Removing the series groupings also affects the legend rule in the pie, pyramid and
            // funnel templates, which checks for groupings.
            Plot.SeriesGroupings.Clear();
        }

        public void ClearCategory()
        {
            Plot.CategoryGroupings.Clear();
        }

        public void ApplyColorLegendMode(LegendMode mode)
        {
            Plot.ColorSeries.Mode = mode;
        }

        public void ClearDataSeries()
        {
            Plot.DataSeries.Clear();
        }

        public void ClearValues(int seriesIndex)
        {
            // The null-conditional skips a null series entry; an index outside DataSeries is not
            // checked here.
            Plot.DataSeries[seriesIndex]?.Values.Clear();
        }

        public void RemoveValuesAt(int seriesIndex, int valueIndex)
        {
            Plot.DataSeries[seriesIndex]?.Values?.RemoveAt(valueIndex);
        }

        public void AddValues(IEnumerable<DataValue> values, int seriesIndex = 0)
        {
            // Values are appended, not replaced, so callers that rebuild a series call ClearValues
            // first.
            Plot.DataSeries[seriesIndex]?.Values?.AddRange(values);
        }

        public void AddCategories(Collection<CategoryGrouping> groupings)
        {
            Plot.CategoryGroupings.AddRange(groupings);
        }

        public void AddPointers(Collection<Pointer> items)
        {
            Plot.Config.Pointers.AddRange(items);
        }

        public void AddCustomLabels(Collection<CustomLabel> items)
        {
            Plot.Config.CustomLabels.AddRange(items);
        }

        public void ClearPointers()
        {
            Plot.Config.Pointers.Clear();
        }

        public void ClearCustomLabels()
        {
            Plot.Config.CustomLabels.Clear();
        }

        public void ClearReferenceBands()
        {
            // Matching overlays are copied to a list first so that Remove does not change the
            // sequence being enumerated; overlays of other types are kept.
            foreach (var referenceBand in Plot.Config.Overlays.Where(x => x.Type == OverlayType.ReferenceBand)
                         .ToList())
            {
                Plot.Config.Overlays.Remove(referenceBand);
            }
        }
    }
}
