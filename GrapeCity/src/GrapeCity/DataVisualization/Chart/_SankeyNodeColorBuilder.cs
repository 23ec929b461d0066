/*
 * Chooses a Sankey node's color from its value through the definition's value color provider. When
 * that gives no color, it takes the next color from the definition's node color iterator, or from
 * the plot area's iterator when the definition has none.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeColorBuilder : ISankeyNodeColorBuilder
    {
        public IColor _buildNodeColor(ISankeyNodeView nodeView)
        {
            {
                ISankeyPlotView _plotView = nodeView._getSankeyPlotView();
                IColor _color = _plotView._getSankeyPlotDefinition()._nodeValueColorProvider._colorWithValue(nodeView._value);

                // This fallback advances an iterator on every call, so fallback colors depend on
                // the order in which nodes are colored.
                if (_color == null)
                    return _getColorIteraorFromPlotView(_plotView).NextColor(true);

                return _color;
            }
        }

        private IColorIterator _getColorIteraorFromPlotView(ISankeyPlotView _plotView)
        {
            IColorIterator _colorIterator = _plotView._getSankeyPlotDefinition()._nodeColorIterator();

            if (_colorIterator == null)
                _colorIterator = _plotView._getLayoutView()._getPlotAreaView()._colorIterator;

            return _colorIterator;
        }
    }
}
