/*
 * Configures the context's plot as a stacked Pie plot over one value series: a full 360-degree
 * sweep from angle 0, no axis mode, no inner radius and unswapped axes. It also sets category
 * scales on both axes, an automatic X axis position and a fixed set of bar geometry values.
 * Finally it removes category groupings and resets the shape and size legends.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class FunnelPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareSingleValueSeries(context);
            var arrangement = Arrangement.Stacked;
            context.Plot.Type = PlotType.Pie;
            context.Plot.Config.SwapAxes = false;
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Config.AxisMode = AxisMode.None;
            context.Plot.Config.InnerRadius = 0;
            context.Plot.Config.SeriesArrangement = arrangement;
            context.AxisX.Scale = ValueScaleType.Category;
            context.AxisY.Scale = ValueScaleType.Category;
            context.AxisX.Position = AxisPosition.Auto;
            context.Plot.Config.Bar.BottomWidth = 0.55;
            context.Plot.Config.Bar.NeckHeight = 1;
            context.Plot.Config.Bar.TopWidth = 0.55;
            context.Plot.Config.Bar.Overlap = 0;
            context.Plot.Config.Bar.Width = 1;
            // The color legend moves to Category only when there are no series groupings and it
            // was in Native or SeriesGroupings mode.
            if (context.Plot.SeriesGroupings.Count == 0)
            {
                if (context.Plot.ColorSeries.Mode == LegendMode.Native || context.Plot.ColorSeries.Mode == LegendMode.SeriesGroupings)
                {
                    context.ApplyColorLegendMode(LegendMode.Category);
                }
            }
            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
