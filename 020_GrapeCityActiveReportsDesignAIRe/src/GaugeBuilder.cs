/*
 * Shapes a build context into a radial gauge. After single-value preparation it draws side-by-side
 * Bar series on a 270-degree arc that starts at -45 degrees, so it ends at 225, with an inner
 * radius of 0.8. Grids, the X axis line and both axis titles are turned off and the color legend
 * is hidden. Category, series grouping, size and shape settings are cleared.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class GaugeBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareSingleValueSeries();

            context.Plot.Type = PlotType.Bar;
            context.Plot.Config.SeriesArrangement = Arrangement.SideBySide;
            context.Plot.Config.SwapAxes = false;
            context.Plot.Config.AxisMode = AxisMode.Radial;
            context.Plot.Config.StartAngle = -45;
            context.Plot.Config.Sweep = 270;
            context.Plot.Config.InnerRadius = 0.8;
            context.Plot.Config.Bar.Overlap = 1.0;

            context.Plot.ColorSeries.Hidden = true;

            context.AxisY.Position = AxisPosition.Left;
            context.AxisY.MinorGrid = false;
            context.AxisY.MajorGrid = false;
            context.AxisY.AxisLine = true;
            context.AxisX.MinorGrid = false;
            context.AxisX.MajorGrid = false;
            context.AxisX.AxisLine = false;
            context.AxisX.Title = string.Empty;
            context.AxisY.Title = string.Empty;

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.ClearCategory();
            context.ClearSeriesGroupings();
            // Visualization is passed here unconditionally, after series groupings are cleared,
            // unlike the conditional Static switch in the bar and donut builders.
            context.ApplyColorLegendMode(LegendMode.Visualization);
            context.ClearSizes();
            context.ClearShapes();
        }
    }
}
