/*
 * Prepares two value series and turns the plot into a clustered HBox plot with swapped axes.
 * Overlapping labels set to RotateLabels become Show and any other mode is kept. The shape and
 * size legends are reset.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class MultiValueSwappedPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareMultiValueSeries(context, 2);
            context.Plot.Type = PlotType.HBox;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            context.Plot.Config.SwapAxes = true;
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
