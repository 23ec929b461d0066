/*
 * Configures a build context as a side-by-side Bubble plot with swapped axes, after multi-value
 * preparation with 2. Labels that were allowed to overlap become hidden. Shape and size settings
 * are cleared, while categories and color are not touched.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class MultiValueSwappedBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareMultiValueSeries(2);

            context.Plot.Type = PlotType.Bubble;
            context.Plot.Config.SeriesArrangement = Arrangement.SideBySide;
            context.Plot.Config.SwapAxes = true;

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
