/*
 * Build writes into the plot and axes held by the ChartBuildContext. After the single-series
 * preparation it also sets a full 360-degree sweep from angle 0 and Cartesian axis mode. It ends
 * by resetting the shape and size legends, so each gets a fresh action, a reset field and Category
 * mode.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    /// <summary>
    /// Bar plot with swapped axes and a linear value scale over one value series.
    /// </summary>
    internal sealed class HorizontalBarPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareSingleValueSeries(context);
            context.Plot.Config.StartAngle = 0;
            context.Plot.Config.Sweep = 360;
            context.Plot.Config.AxisMode = AxisMode.Cartesian;
            context.Plot.Type = PlotType.Bar;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            context.AxisY.Scale = ValueScaleType.Linear;
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
