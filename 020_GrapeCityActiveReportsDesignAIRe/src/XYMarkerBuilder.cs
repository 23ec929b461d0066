/*
 * Prepares XY series on the build context and makes it a side-by-side Scatter plot. Each data
 * series present after preparation gets a visible circle marker, with 0.7 opacity for the series,
 * the marker and the marker border. Labels that were allowed to overlap become hidden. Only shape
 * settings are cleared, so size and category settings survive.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class XYMarkerBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareXYSeries();

            context.Plot.Type = PlotType.Scatter;
            context.Plot.Config.SeriesArrangement = Arrangement.SideBySide;

            ChartSeriesHelper.ForEach(
                context.Plot.DataSeries,
                x =>
                {
                    x.Marker.Visible = true;
                    x.Marker.Shape = MarkerShape.Circle;
                    x.Opacity = 0.7;
                    x.Marker.Opacity = 0.7;
                    x.Marker.BorderOpacity = 0.7;
                });

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.ClearShapes();
        }
    }
}
