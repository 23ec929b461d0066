/*
 * Coordinate-system view builder that creates a _SwingLineCartesianCoordinateSystemView from the
 * given layout view and definition.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingLineCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            return new _SwingLineCartesianCoordinateSystemView(layoutView, definition);
        }
    }
}
