/*
 * Prepares X/Y series and configures a clustered LinearPointRadar plot with swapped axes,
 * RadarValueRange axis mode and a 360-degree sweep from angle 0, after the shared radar axis
 * setup.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class RadarBorderPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareXYSeries(context);
            ChartSeriesHelper.SetUpRadarAxis(context.AxisX, context.AxisY);
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Type = PlotType.LinearPointRadar;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.AxisMode = AxisMode.RadarValueRange;
            // Each series gets a solid border, a border color set to ExpressionInfo.EmptyString
            // and a visible marker. This preset resets neither the shape legend nor the size
            // legend.
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x =>
            {
                x.Style.BorderStyle.Default = (ExpressionInfo)"Solid";
                x.Style.BorderColor.Default = ExpressionInfo.EmptyString;
                x.Marker.Visible = true;
            });
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
        }
    }
}
