/*
 * Turns a build context into a side-by-side Candlestick plot after multi-value preparation with 4.
 * It sets a solid default border on each data series present at that point and on the Y axis line,
 * and hides labels that were allowed to overlap. Reference bands, shapes, sizes, series groupings
 * and color settings are cleared.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class MultiValueBuilder : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            context.PrepareMultiValueSeries(4);

            context.Plot.Type = PlotType.Candlestick;
            context.Plot.Config.SeriesArrangement = Arrangement.SideBySide;

            ChartSeriesHelper.ForEach(context.Plot.DataSeries, x => x.Style.BorderStyle.Default = "Solid");

            context.AxisY.LineStyle.BorderStyle.Default = "Solid";

            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.Allow)
            {
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Hide;
            }

            context.ClearReferenceBands();
            context.ClearShapes();
            context.ClearSizes();
            context.ClearSeriesGroupings();
            context.ClearColor();
        }
    }
}
