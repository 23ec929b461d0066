/*
 * Prepares four value series and sets up a clustered column plot with a solid border on each
 * series, a solid Y axis line and no Y major grid, then clears extra legends and groupings.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class ColumnPresetFourSeries : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareMultiValueSeries(context, 4);
            context.Plot.Type = PlotType.Column;
            context.Plot.Config.SeriesArrangement = Arrangement.Clustered;
            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x => x.Style.BorderStyle.Default = (ExpressionInfo)"Solid");
            context.AxisY.MajorGrid = false;
            context.AxisY.LineStyle.BorderStyle.Default = (ExpressionInfo)"Solid";
            // Overlapping labels set to RotateLabels are switched to Show; any other
            // overlapping-label mode stays as it was.
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearReferenceBands();
            context.ClearShapes();
            context.ClearSizes();
            context.ClearSeriesGroupings();
            context.ClearColor();
        }
    }
}
