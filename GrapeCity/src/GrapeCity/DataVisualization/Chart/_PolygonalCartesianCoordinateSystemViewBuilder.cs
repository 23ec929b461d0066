/*
 * Produces polygonal Cartesian coordinate system views through one shared builder instance that
 * holds no state of its own.
 */
using GrapeCity.DataVisualization.TypeScript;
#pragma warning disable CA1801
#pragma warning disable CA2208
#pragma warning disable CS0219
#pragma warning disable CS1591
#pragma warning disable CS8019
#pragma warning disable CS8632

namespace GrapeCity.DataVisualization.Chart
{


    public class _PolygonalCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder 
    {
        public static readonly _PolygonalCartesianCoordinateSystemViewBuilder _viewBuilder = new _PolygonalCartesianCoordinateSystemViewBuilder();
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // Makes a new view on each call, passing the layout view and definition straight
            // through to it.
            return new _PolygonalCartesianCoordinateSystemView(layoutView, definition);
        }
    }
}
