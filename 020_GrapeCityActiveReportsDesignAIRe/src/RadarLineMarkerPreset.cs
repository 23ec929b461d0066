/*
 * Prepares X/Y series and configures a clustered RadarXY plot with swapped axes, RadarValueRange
 * axis mode and a full 360-degree sweep from angle 0, after the shared radar axis setup.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class RadarLineMarkerPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareXYSeries(context);
            ChartSeriesHelper.SetUpRadarAxis(context.AxisX, context.AxisY);
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Type = PlotType.RadarXY;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            context.Plot.Config.AxisMode = AxisMode.RadarValueRange;
            context.Plot.Config.SwapAxes = true;
            // Every series then gets a visible marker and opacity 0.7 on the series itself, on its
            // marker and on its marker border.
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x =>
            {
                x.Marker.Visible = true;
                x.Opacity = 0.7;
                x.Marker.Opacity = 0.7;
                x.Marker.BorderOpacity = 0.7;
            });
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            // Only the shape legend is reset here; the size legend keeps its field, action and
            // mode.
            context.ClearShapes();
        }
    }
}
