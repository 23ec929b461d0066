/*
 * Turns a radial Sankey coordinate system definition into its view, closing the generic view type
 * over the definition interface.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        public static readonly _SankeyRadialCoordinateSystemViewBuilder _defaultBuilder = new _SankeyRadialCoordinateSystemViewBuilder();

        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // Any definition that does not implement ISankeyRadialCoordinateSystemDefinition gets
            // null, so no view is built for it.
            if (definition is ISankeyRadialCoordinateSystemDefinition)
            {
                var d = definition as ISankeyRadialCoordinateSystemDefinition;
                var v = new _SankeyRadialCoordinateSystemView<ISankeyRadialCoordinateSystemDefinition>(layoutView, d);
                return v;
            }
            return null;
        }
    }
}
