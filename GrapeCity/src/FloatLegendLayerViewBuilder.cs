/*
 * Creates the floating legend layer view from the plot area view and the given legend views, with
 * no other settings.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

internal class FloatLegendLayerViewBuilder : ILegendLayerViewBuilder
{
    public ILegendLayerView _buildLegendLayerView(IPlotAreaView view, List<ILegendView> legendViews)
    {
        return new _FloatLegendLayerView(view, legendViews);
    }
}
