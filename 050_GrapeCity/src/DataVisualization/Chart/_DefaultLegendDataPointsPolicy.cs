/*
 * Acts as both the legend data-points policy and the builder for it, through one shared instance.
 * The builder returns this same object for single and merged legend models and null for any other
 * model. _getPointViews gathers the point views of every plot view related to the legend.
 * queryInterface exposes the object under both interface names.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
  public class _DefaultLegendDataPointsPolicy :ILegendDataPointsPolicy,IQueryInterface,ILegendDataPointsPolicyBuilder
  {
    public readonly static _DefaultLegendDataPointsPolicy _legendDataPointsPolicy = new _DefaultLegendDataPointsPolicy();
    public ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel)
    {

      if(legendDataModel is ISingleLegendDataModel)
      {
        return this;
      }
      else if(legendDataModel is IMergedLegendDataModel)
      {
        return this;
      }

      return null;
    }
    public List<IPointView> _getPointViews(IPlotAreaView plotArea,ILegendDataModel legendDataModel)
    {
      var _pointViews = new List<IPointView>();
      // The null-forgiving operator only silences the compiler; a null model still throws here.
      var _plotViews = legendDataModel!._findRelatedPlotViews(plotArea);
      foreach(var plotView in _plotViews)
      {
        foreach(var pointView in plotView._getPointViews())
        {
          _pointViews.push(pointView);
        }
      }

      // The comparator subtracts data indices, giving ascending order (5 and 2 give 3, so index 2
      // comes first) and interleaving points from different plot views by index.
      _pointViews.sort((a,b) =>a._dataIndex - b._dataIndex);

      return _pointViews;
    }
    public IQueryInterface? queryInterface(string name)
    {
      if(name == "ILegendDataPointsPolicy")
      {
        return this;
      }
      else if(name == "ILegendDataPointsPolicyBuilder")
      {
        return this;
      }
      return null;
    }
  }
}
