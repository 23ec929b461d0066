/*
 * Configures a build context as a side-by-side Bar plot with a linear Y axis, after single-value
 * preparation. Unlike the stacked builder, it keeps category settings and leaves the X axis scale
 * and SwapAxes as the context holds them; only shapes and sizes are cleared.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class ColumnBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareSingleValueSeries();

            context.Plot.Type = PlotType.Bar;
            context.Plot.Config.SeriesArrangement = Arrangement.SideBySide;
            context.AxisY.Scale = ValueScaleType.Linear;

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
