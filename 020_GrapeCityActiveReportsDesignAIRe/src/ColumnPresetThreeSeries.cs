/*
 * Prepares three value series and sets up a clustered plot of type Bar with a solid border on each
 * series, a solid Y axis line and no Y major grid, then clears extra legends and groupings.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class ColumnPresetThreeSeries : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareMultiValueSeries(context, 3);
            context.Plot.Type = PlotType.Bar;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x => x.Style.BorderStyle.Default = (ExpressionInfo)"Solid");
            context.AxisY.MajorGrid = false;
            context.AxisY.LineStyle.BorderStyle.Default = (ExpressionInfo)"Solid";
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            // Only overlays of type BackgroundReference are removed. The calls after it empty the
            // series groupings and reset the shape, size and color legends, each ending in
            // Category mode.
            context.ClearReferenceBands();
            context.ClearShapes();
            context.ClearSizes();
            context.ClearSeriesGroupings();
            context.ClearColor();
        }
    }
}
