/*
 * Turns a build context into a donut: a Pie plot in radial axis mode that sweeps a full 360
 * degrees from angle 0, with an inner radius of 0.5 and stacked series. It runs single-value
 * preparation first and sets both axes to category scales, with X on the right. It then adjusts
 * the color legend and clears category, shape and size settings.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class DonutBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            var interval = Arrangement.Stacked;

            context.PrepareSingleValueSeries();

            context.Plot.Type = PlotType.Pie;
            context.Plot.Config.SwapAxes = false;
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Config.AxisMode = AxisMode.Radial;
            context.Plot.Config.InnerRadius = 0.5;
            context.Plot.Config.SeriesArrangement = interval;
            context.AxisX.Scale = ValueScaleType.Category;
            context.AxisY.Scale = ValueScaleType.Category;
            context.AxisX.Position = AxisPosition.Right;
            context.Plot.Config.Bar.BottomWidth = 0.55;
            context.Plot.Config.Bar.NeckHeight = 1.0;
            context.Plot.Config.Bar.TopWidth = 0.55;
            context.Plot.Config.Bar.Overlap = 0f;
            context.Plot.Config.Bar.Width = 1;

            // With no series groupings, a color legend in Values or SeriesGroups mode is made
            // Static; in every other case the legend keeps its mode.
            if (context.Plot.SeriesGroupings.Count == 0)
            {
                if (context.Plot.ColorSeries.Mode == LegendMode.Values || context.Plot.ColorSeries.Mode == LegendMode.SeriesGroups)
                {
                    context.ApplyColorLegendMode(LegendMode.Static);
                }
            }

            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
