/*
 * Rebuilds the legend's key-to-point-views map on refresh by sorting point views into custom
 * legend items through their rules. The point views come from the default built-in data-points
 * policy, chosen for this legend and the plot area's plugins. Each point view goes to the first
 * custom item, in __items order, whose rule accepts it. The adopter, if any, runs only after the
 * map is fully rebuilt, so it sees the current grouping.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart;

public class _CustomValueDataPointItemizedLegendDataModel(
        ICustomLegendEncodingDefinition encodingDefinition,
        GrapeCity.DataVisualization.Options.ILegendOption legendOption,
        ILegendAdopter adopter = null) : _DataPointItemizedLegendDataModel(encodingDefinition, legendOption, adopter)
{
    public override void _refresh(IPlotAreaView plotAreaView)
    {
        // Clearing first drops point views from an earlier refresh, so items whose rules no longer
        // match end up with no entry.
        _dataPointKeysMap._clear();
        var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
        var pluginCollection = plotAreaView._getDefinition()._pluginCollection;
        foreach (var pointView in _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this,
                     plugins,
                     pluginCollection)._getPointViews(plotAreaView, this))
        {
            foreach (var item in __items)
            {
                var customItem = item as _CustomItemizedValuePointLegendItem;
                // Items that are not custom items never receive point views here.
                if (customItem == null || !customItem.rule.conformity(pointView))
                {
                    continue;
                }
                var key = customItem._dataPointKey();
                var pointViews = _dataPointKeysMap._get(key);
                if (pointViews == null)
                {
                    pointViews = new List<IPointView>();
                    _dataPointKeysMap._set(key, pointViews);
                }
                pointViews.push(pointView);
                // Stop at the first match: if items A and B both accept a point, only A's list
                // gets it, so each point view lands under at most one key.
                break;
            }
        }
        if (_adopter != null)
        {
            _adopter._apply(plotAreaView, this);
        }
    }
}
