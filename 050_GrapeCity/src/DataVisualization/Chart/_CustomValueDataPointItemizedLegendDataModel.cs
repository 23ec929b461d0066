/*
 * Rebuilds the map from legend-item keys to point views by testing each point view against the
 * custom items' rules. The points come from the built-in policy, chosen using the plot area's
 * plugins. An adopter, if one is present, is applied once the map is complete.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.Options;
  
  public class _CustomValueDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
  {
    public _CustomValueDataPointItemizedLegendDataModel(ICustomLegendEncodingDefinition encodingDefinition, ILegendOption legendOption, ILegendAdopter adopter = null) : base(encodingDefinition, legendOption, adopter)
    {
      
    }

    public override void _refresh(IPlotAreaView plotAreaView)
    {

      // Cleared first so a repeated refresh does not keep point views from an earlier pass.
      this._dataPointKeysMap._clear();

      // plugins
      var plugins = plotAreaView._getDefinition()._plotAreaOption.plugins;
      var pluginCollection = plotAreaView._getDefinition()._pluginCollection;

      var pointViews = _BuildInLegendDataPointsPolicyBuilderCollection._defaultBuildInLegendDataPointsPolicyBuilders()._dataPointsPolicy(this, plugins, pluginCollection)._getPointViews(plotAreaView, this);

      foreach (var pointView in pointViews)
      {
        foreach (var item in this.__items)
        {
          if (item is _CustomItemizedValuePointLegendItem)
          {
            var customItem = item as _CustomItemizedValuePointLegendItem;
            // Items that are not custom items are skipped, and each custom item must have a
            // non-null rule here.
            if (customItem.rule.conformity(pointView))
            {
              var dataPointKey = customItem._dataPointKey();
              // Items with equal keys share one list, so their matches are pooled.
              var pointIndexes = this._dataPointKeysMap._get(dataPointKey);
              if (pointIndexes != null)
              {
                pointIndexes.push(pointView);
              }
              else
              {
                pointIndexes = new List<IPointView>();
                this._dataPointKeysMap._set(dataPointKey, pointIndexes);
                pointIndexes.push(pointView);
              }
              // Only the first matching item in item order gets the point; a point that matches
              // two rules is never counted twice.
              break;
            }
          }
        }
      }

      // Runs after the map is filled, so the adopter sees this refresh's groupings.
      if (this._adopter != null)
      {
        this._adopter._apply(plotAreaView, this);
      }
    }
  }
}
