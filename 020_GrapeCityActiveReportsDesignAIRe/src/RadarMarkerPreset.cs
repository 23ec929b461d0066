/*
 * Prepares X/Y series and configures a clustered LinearLineRadar plot with swapped axes,
 * RadarValueRange axis mode and a full 360-degree sweep from angle 0, after the shared radar axis
 * setup.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class RadarMarkerPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareXYSeries(context);
            ChartSeriesHelper.SetUpRadarAxis(context.AxisX, context.AxisY);
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Type = PlotType.LinearLineRadar;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.AxisMode = AxisMode.RadarValueRange;
            // Each series present after preparation gets a visible marker and a solid border line.
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x =>
            {
                x.Marker.Visible = true;
                x.Style.BorderStyle.Default = (ExpressionInfo)"Solid";
            });
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            // Only the size legend is reset; the shape legend keeps its field, action and mode.
            context.ClearSizes();
        }
    }
}
