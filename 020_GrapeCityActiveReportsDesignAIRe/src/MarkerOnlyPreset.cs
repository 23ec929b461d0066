/*
 * Switches the plot to a clustered Scatter plot and makes the marker visible on every data series
 * already in the plot, with no series preparation step. Rotated overlapping labels become Show,
 * and the shape and size legends are reset.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class MarkerOnlyPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.Plot.Type = PlotType.Scatter;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x =>
            {
                x.Marker.Visible = true;
            });
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
