/*
 * Base for legend items backed by chart points. An item finds its points by asking its legend's
 * key map for its own key, and derives the related plot definitions from those points. Subclasses
 * only supply the key.
 */
namespace GrapeCity.DataVisualization.Chart
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.Options;
  using GrapeCity.DataVisualization.TypeScript;

  public abstract class _ItemizedPointLegendItemDataModel :
    _ItemizedLegendItemDataModel,
    IItemizedPointLegendItemDataModel,
    IItemizedLegendItemDataModel,
    IStyleLegendItem,
    IColorLegendItem,
    IQueryInterface
  {
    public _ItemizedPointLegendItemDataModel(ILegendDataModel legend, string title, IStringFormatting stringFormatting):base(legend, title, stringFormatting)
    {

    }

    public abstract DataValueType _dataPointKey();
    
    public override List<IPlotDefinition> _relatedPlotDefinition(IPlotAreaView plotAreaView)
    {
      List<IPlotDefinition> result = new List<IPlotDefinition>();

      foreach (var pointView in this._getRelatedPointViews(plotAreaView))
      {
        var plotDefinition = pointView._getPlotView()._getDefinition();
        // Removes duplicates while keeping first-seen order: points from plots A, B, A give [A,
        // B].
        if (result.indexOf(plotDefinition) == -1)
          result.push(plotDefinition);
      }

      return result;
    }
    
    public virtual List<IPointView> _getRelatedPointViews( IPlotAreaView plotAreaView)
    {

      List<IPointView> pointViews = new List<IPointView>();

      var legendDataModel = this._legend;

      List<IPointView> pointViews2;

      // Legends that keep no key map have no related points, so the empty list is returned.
      if (legendDataModel is IDataPointItemizedLegendDataModel)
      {
        pointViews2 = (legendDataModel as IDataPointItemizedLegendDataModel)._dataPointKeysMap._get(this._dataPointKey());
      }
      else
      {
        return pointViews;
      }

      // A key with no entry, meaning no point matched during refresh, also gives an empty list
      // rather than null.
      if (pointViews2 != null)
      {
        return pointViews2;
      }
      return pointViews;
    }
  }
}
