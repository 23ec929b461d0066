/*
 * Legend item base that finds its point views by looking up its own _dataPointKey() in the owning
 * legend's key-to-point-views map. From those point views it derives the distinct plot definitions
 * the item relates to. The map must have been filled by the legend's refresh beforehand, or the
 * item reports nothing.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart;

public abstract class _ItemizedPointLegendItemDataModel :
    _ItemizedLegendItemDataModel,
    IItemizedPointLegendItemDataModel
{
    public abstract GrapeCity.DataVisualization.Options.DataValueType _dataPointKey();

    public _ItemizedPointLegendItemDataModel(
        ILegendDataModel legend,
        string title,
        IStringFormatting stringFormatting) : base(legend, title, stringFormatting)
    {
    }

    public override List<IPlotDefinition> _relatedPlotDefinition(IPlotAreaView plotAreaView)
    {
        var plotDefinitions = new List<IPlotDefinition>();
        foreach (var pointView in _getRelatedPointViews(plotAreaView))
        {
            var plotDefinition = pointView._getPlotView()._getDefinition();
            // Several points usually share one plot, so duplicates are skipped; the list keeps
            // first-seen order, e.g. points from plots P, P, Q give [P, Q].
            if (plotDefinitions.indexOf(plotDefinition) != -1)
            {
                continue;
            }
            plotDefinitions.push(plotDefinition);
        }
        return plotDefinitions;
    }

    public virtual List<IPointView> _getRelatedPointViews(IPlotAreaView plotAreaView)
    {
        var emptyPointViews = new List<IPointView>();
        var legend = _legend;
        if (!(legend is IDataPointItemizedLegendDataModel))
        {
            // A legend without the key map, or a key with no entry, yields a fresh empty list
            // rather than null.
            return emptyPointViews;
        }
        var pointViews = ((IDataPointItemizedLegendDataModel)legend)._dataPointKeysMap._get(_dataPointKey());
        if (pointViews == null)
        {
            return emptyPointViews;
        }
        // This is the map's own list, not a copy, so changing it changes the legend's stored
        // entry.
        return pointViews;
    }
}
