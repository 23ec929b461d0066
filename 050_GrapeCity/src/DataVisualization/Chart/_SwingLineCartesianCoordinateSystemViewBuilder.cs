/*
 * Factory handed to the swing coordinate system definition; each call creates a new swing line
 * Cartesian view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingLineCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        public ICoordinateSystemView _buildCoordinateSystemView(
            ILayoutView layoutView
            , ICoordinateSystemDefinition definition
        )
        {
            return new _SwingLineCartesianCoordinateSystemView(layoutView, definition);
        }
    }
}
