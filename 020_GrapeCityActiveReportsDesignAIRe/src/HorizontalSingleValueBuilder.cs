/*
 * Sets up a build context as a Scatter plot with SwapAxes on and a linear Y scale, after
 * single-value preparation. Labels that were allowed to overlap are switched to hidden. Categories
 * are kept, and only shapes and sizes are cleared.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class HorizontalSingleValueBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareSingleValueSeries();

            context.Plot.Type = PlotType.Scatter;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.SeriesArrangement = Arrangement.SideBySide;

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.AxisY.Scale = ValueScaleType.Linear;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
