/*
 * Sets up a clustered Gauge plot over one value series, spanning a full 360-degree sweep from
 * angle 0 with no axis mode. The X axis shows a solid major grid while the Y major grid lines get
 * the None border style, and the Y scale is linear. The shape and size legends are then reset.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class GridPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareSingleValueSeries(context);
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Config.AxisMode = AxisMode.None;
            context.Plot.Type = PlotType.Gauge;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            context.AxisY.MajorGridStyle.BorderStyle.Default = (ExpressionInfo)"None";
            context.AxisX.MajorGridStyle.BorderStyle.Default = (ExpressionInfo)"Solid";
            context.AxisX.MajorGrid = true;
            context.AxisY.Scale = ValueScaleType.Linear;
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
