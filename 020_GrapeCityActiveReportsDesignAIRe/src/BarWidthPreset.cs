/*
 * Turns the context's plot into a stacked pyramid plot over one value series, with category scales
 * on both axes and fixed bar geometry values. It then removes every category grouping and resets
 * the shape and size legends. All changes are made in place on the Plot and axes held by the
 * context.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
    internal sealed class BarWidthPreset : IContextApplier
    {
        public void Build(ChartBuildContext context)
        {
            ChartSeriesHelper.PrepareSingleValueSeries(context);
            var arrangement = Arrangement.Stacked;
            context.Plot.Type = PlotType.Pyramid;
            context.Plot.Config.SeriesArrangement = arrangement;
            context.AxisX.Scale = ValueScaleType.Category;
            context.AxisY.Scale = ValueScaleType.Category;
            context.Plot.Config.Bar.BottomWidth = 0.9;
            context.Plot.Config.Bar.NeckHeight = 0;
            context.Plot.Config.Bar.TopWidth = 0;
            context.Plot.Config.Bar.Overlap = 0;
            context.Plot.Config.Bar.Width = 0;
            // With no series groupings, a color legend in Native or SeriesGroupings mode is
            // switched to Category. Any other mode, or any series grouping being present, leaves
            // the color legend as it was.
            if (context.Plot.SeriesGroupings.Count == 0)
            {
                if (context.Plot.ColorSeries.Mode == LegendMode.Native || context.Plot.ColorSeries.Mode == LegendMode.SeriesGroupings)
                {
                    context.ApplyColorLegendMode(LegendMode.Category);
                }
            }
            if (context.Plot.Config.OverlappingLabels == OverlappingLabels.RotateLabels)
                context.Plot.Config.OverlappingLabels = OverlappingLabels.Show;
            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }
    }
}
