/*
 * Turns a ChartType choice into a ready ChartBuildContext. ApplyTemplate first resets the given
 * plot and axes or creates new ones. Next, the builder picked for the type applies its settings to
 * the context. Finally, each axis format is set from its final scale, and pointers and custom
 * labels are cleared. CreateContext runs the same steps with no existing plot or axes.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Resources;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Applies chart templates to a chart.
    /// </summary>
    internal static class ChartTemplateApplier
    {
        /// <summary>
        /// Create template Context.
        /// </summary>
        /// <returns>Create Template Context</returns>
        public static ChartBuildContext CreateContext(ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, ChartType type)
        {
            // Because all three are null, CreateTemplateContext builds a new pie plot and new X
            // and Y axes.
            return ApplyTemplate(chart, null, null, null, type);
        }

        /// <summary>
        /// Create Template.
        /// </summary>
        /// <returns>Apply Template</returns>
        public static ChartBuildContext ApplyTemplate(ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, Plot plot, Axis axisX, Axis axisY, ChartType type)
        {
            // The order matters. The builder works on the reset or newly created objects, and
            // SetAxisFormat reads Scale only afterwards. So a builder that switches an axis to
            // Percent gets the "p0" format.
            var context = CreateTemplateContext(chart, plot, axisX, axisY);
            CreateBuilder(type).Build(context);

            ChartSeriesHelper.SetAxisFormat(context.AxisX);
            ChartSeriesHelper.SetAxisFormat(context.AxisY);

            context.ClearPointers();
            context.ClearCustomLabels();
            return context;
        }

        /// <summary>
        /// Each supported ChartType maps to one new builder instance. A value not listed here, such
        /// as an undefined enum number, throws ArgumentOutOfRangeException.
        /// </summary>
        private static IContextApplier CreateBuilder(ChartType type)
        {
            switch (type)
            {
                case ChartType.Column:
                    return new ColumnBuilder();
                case ChartType.Area:
                    return new MultiValueAreaPreset();
                case ChartType.Bar:
                    return new HorizontalSingleValueBuilder();
                case ChartType.StackedBar:
                    return new MultiValueSwappedPreset();
                case ChartType.XYLine:
                    return new XYLinePreset();
                case ChartType.Line:
                    return new SingleValueBuilder();
                case ChartType.StackedColumn:
                    return new MultiValueStackPreset();
                case ChartType.Funnel:
                    return new FunnelPreset();
                case ChartType.Donut:
                    return new DonutBuilder();
                case ChartType.Heatmap:
                    return new GridPreset();
                case ChartType.Gantt:
                    return new HorizontalBarPreset();
                case ChartType.Waterfall:
                    return new BarWidthPreset();
                case ChartType.Histogram:
                    return new BarBuilder();
                case ChartType.Bubble:
                    return new XYMarkerBuilder();
                case ChartType.Scatter:
                    return new MarkerOnlyPreset();
                case ChartType.RangeBar:
                    return new MultiValueSwappedBuilder();
                case ChartType.RangeColumn:
                    return new MultiValueBuilder();
                case ChartType.HighLowClose:
                    return new ColumnPresetThreeSeries();
                case ChartType.Candlestick:
                    return new ColumnPresetFourSeries();
                case ChartType.RadarArea:
                    return new RadarAreaPreset();
                case ChartType.RadarLineMarker:
                    return new RadarLineMarkerPreset();
                case ChartType.RadarScatter:
                    return new RadarMarkerPreset();
                case ChartType.RadarLine:
                    return new RadarBorderPreset();
                case ChartType.Gauge:
                    return new GaugeBuilder();
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private static ChartBuildContext CreateTemplateContext(ActiveReports.Core.ReportItems.Chart.Definition.Chart chart, Plot plot, Axis axisX, Axis axisY)
        {
            // Each object is reset and reused if one is given, and created otherwise. The plot
            // must be settled first, because creating an axis reads plot.Name to attach the axis
            // to that plot.
            plot = plot != null ? ChartSeriesHelper.ResetPlot(plot) : null ?? ChartSeriesHelper.CreatePlot();
            axisX = axisX != null ? ChartSeriesHelper.ResetAxis(axisX) : null ?? ChartSeriesHelper.CreateAxis(chart, AIReportingResources.ChartAxisXTitle, AxisType.X, plot.Name);
            axisY = axisY != null ? ChartSeriesHelper.ResetAxis(axisY) : null ?? ChartSeriesHelper.CreateAxis(chart, AIReportingResources.ChartAxisYTitle, AxisType.Y, plot.Name);
            // Baseline grid: a solid major grid on Y and none on X. These lines run before the
            // builder, so a builder that sets grids later overrides them.
            axisY.MajorGrid = true;
            axisY.MajorGridStyle.BorderStyle.Default = ChartSeriesHelper.SolidBorderStyle;

            axisX.MajorGrid = false;

            // A new plot is a pie, and ResetPlot keeps the existing Type. So only a given plot
            // that is already of Bar type, and has a color series, gets the custom legend mode
            // here.
            if (plot.Type == PlotType.Bar && plot.ColorSeries != null)
            {
                plot.ColorSeries.Mode = LegendMode.Custom;
            }

            return new ChartBuildContext(plot, axisX, axisY);
        }
    }
}
