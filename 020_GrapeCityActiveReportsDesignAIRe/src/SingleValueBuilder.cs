/*
 * Configures a build context as a side-by-side Line plot with a linear Y scale, after single-value
 * preparation. Labels that were allowed to overlap become hidden. Categories and color are kept,
 * and shape and size settings are cleared.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class SingleValueBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareSingleValueSeries();

            context.Plot.Type = PlotType.Line;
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
