/*
 * Prepares two value series, then sets a clustered Violin plot. A RotateLabels overlapping-label
 * mode is changed to Show, and the shape and size legends are reset to a new action and Category
 * mode.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class MultiValueAreaPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareMultiValueSeries(context, 2);
            context.Plot.Type = PlotType.Violin;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
