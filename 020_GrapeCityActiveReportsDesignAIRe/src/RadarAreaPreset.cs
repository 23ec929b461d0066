/*
 * Builds a clustered Radar plot over one value series. The shared radar axis setup runs on both
 * axes, then the plot gets a full 360-degree sweep from angle 0, swapped axes and the
 * RadarValueRange axis mode.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class RadarAreaPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareSingleValueSeries(context);
            ChartSeriesHelper.SetUpRadarAxis(context.AxisX, context.AxisY);
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Type = PlotType.Radar;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.AxisMode = AxisMode.RadarValueRange;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            // Applied after preparation, so each series present at this point gets opacity 0.7.
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x => x.Opacity = 0.7);
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
