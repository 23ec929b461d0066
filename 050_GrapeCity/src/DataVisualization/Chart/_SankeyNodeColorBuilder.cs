/*
 * Picks a Sankey node's color from the definition's value-based color provider, using the node's
 * value. When that yields null, it takes the next color from the definition's node color iterator,
 * or from the plot area's iterator if the definition has none.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _SankeyNodeColorBuilder : ISankeyNodeColorBuilder
  {
    public IColor _buildNodeColor(ISankeyNodeView nodeView)
    {
      ISankeyPlotView sankeyPlotView = nodeView._getSankeyPlotView();
      IColor colorWithValue = sankeyPlotView._getSankeyPlotDefinition()._nodeValueColorProvider._colorWithValue(nodeView._value);
      if (colorWithValue == null)
        colorWithValue = this._getColorIterator(sankeyPlotView)._next(true);
      return colorWithValue;
    }

    private IColorIterator _getColorIterator(ISankeyPlotView sankeyPlotView)
    {
      IColorIterator colorIterator = sankeyPlotView._getSankeyPlotDefinition()._nodeColorIterator();
      if (colorIterator == null)
        colorIterator = sankeyPlotView._getLayoutView()._getPlotAreaView()._colorIterator;
      return colorIterator;
    }
  }
}
