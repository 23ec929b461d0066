/*
 * Prepares two value series and turns the plot into a clustered Box plot. It switches rotated
 * overlapping labels to Show and resets the shape and size legends; other plot settings keep their
 * values.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class MultiValueStackPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareMultiValueSeries(context, 2);
            context.Plot.Type = PlotType.Box;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
