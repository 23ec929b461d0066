/*
 * Configures a chart build context as a stacked bar plot. It first calls the context's
 * single-value preparation, then sets the plot type, series arrangement, axis scales and bar
 * geometry. It then adjusts the color legend and label overlap, and finally clears category, shape
 * and size settings.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class BarBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            var interval = Arrangement.Stacked;

            context.PrepareSingleValueSeries();

            context.Plot.Type = PlotType.StackedBar;
            context.Plot.Config.SeriesArrangement = interval;
            context.AxisX.Scale = ValueScaleType.Category;
            context.AxisY.Scale = ValueScaleType.Linear;
            context.Plot.Config.Bar.BottomWidth = 0.3;
            context.Plot.Config.Bar.NeckHeight = 0.0;
            context.Plot.Config.Bar.TopWidth = 0.9;
            context.Plot.Config.Bar.Overlap = 0f;
            context.Plot.Config.Bar.Width = 0.9;

            // Only a plot with no series groupings has its color legend switched: a Values or
            // SeriesGroups mode becomes Static, and any other mode is left as it is.
            if (context.Plot.SeriesGroupings.Count == 0)
            {
                if (context.Plot.ColorSeries.Mode == LegendMode.Values || context.Plot.ColorSeries.Mode == LegendMode.SeriesGroups)
                {
                    context.ApplyColorLegendMode(LegendMode.Static);
                }
            }

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
