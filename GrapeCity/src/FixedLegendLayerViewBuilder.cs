/*
 * Creates the fixed legend layer view over the plot area and the given legend views, passing its
 * remaining four arguments as null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

internal class FixedLegendLayerViewBuilder : ILegendLayerViewBuilder
{
    public ILegendLayerView _buildLegendLayerView(IPlotAreaView view, List<ILegendView> legendViews)
    {
        return new _FixedLegendLayerView(view, legendViews, null, null, null, null);
    }
}
