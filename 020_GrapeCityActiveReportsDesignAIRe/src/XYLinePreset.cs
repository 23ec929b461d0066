/*
 * Prepares X/Y series and configures a clustered XY plot drawn with the Line aspect and a linear Y
 * scale.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class XYLinePreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareXYSeries(context);
            context.Plot.Type = PlotType.XY;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            // Every series gets a visible marker, a solid border and a border color set to
            // ExpressionInfo.EmptyString. This preset resets neither the shape legend nor the size
            // legend.
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x =>
            {
                x.Marker.Visible = true;
                x.Style.BorderStyle.Default = (ExpressionInfo)"Solid";
                x.Style.BorderColor.Default = ExpressionInfo.EmptyString;
            });
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.Plot.Config.LineAspect = LineAspect.Line;
            context.AxisY.Scale = ValueScaleType.Linear;
        }
    }
}
