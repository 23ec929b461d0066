/*
 * Builds a fixed legend list view for one position, keeping only legend views whose position
 * equals the one set at construction.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;

internal class FixedLegendListViewBuilder : ILegendListViewBuilder
{
    /// <summary>
    /// Position this builder serves; it does not change after construction.
    /// </summary>
    private readonly LegendPosition _position;

    public FixedLegendListViewBuilder(LegendPosition position)
    {
        _position = position;
    }

    public ILegendListView _buildLegendListView(ILegendLayerView layerView, List<ILegendView> legendViews)
    {
        legendViews = ArrayExtension.filter(legendViews, (legendView) =>
        {
            return legendView._position() == this._position;
        });

        // An empty match yields null rather than an empty list view.
        if (legendViews.Count <= 0)
            return null;

        return new _FixedLegendListView(layerView, legendViews, this._position);
    }
}
