/*
 * Stacks bars in the opposite order to the base bar layout by handing it the series views
 * reversed.
 */
using System.Collections.Generic;

class StackReversedBarPlotLayout : GrapeCity.DataVisualization.Chart._BarPlotLayout
{
    protected override void _stack(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianSeriesView> seriesViews, string primaryKey, string secondaryKey)
    {
        // The reversal runs on a slice of the list, so the caller's seriesViews keep their order.
        var reversedViews = GrapeCity.DataVisualization.TypeScript.ArrayExtension.reverse<GrapeCity.DataVisualization.Chart.ICartesianSeriesView>(GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<GrapeCity.DataVisualization.Chart.ICartesianSeriesView>(seriesViews));
        base._stack(reversedViews, primaryKey, secondaryKey);
    }
}
