/*
 * Turns an axis definition into a view over a Cartesian coordinate system view, choosing the
 * vertical or horizontal polygonal view class from the definition's orientation. It answers
 * interface queries only for the axis-view-builder role.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Runtime.CompilerServices;

    public class _PolygonalAxisViewBuilder : IAxisViewBuilder, IQueryInterface
    {
        public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            ICartesianCoordinateSystemView cartesianCoordinateSystemView = coordinateSystemView as ICartesianCoordinateSystemView;
            // A coordinate system view that is not Cartesian gets no axis view, and null is
            // returned rather than an exception.
            if (cartesianCoordinateSystemView == null)
            {
                return null;
            }

            if (axisDefinition._orientation == Orientation.Vertical)
            {
                return new _VerticalPolygonalAxisView(cartesianCoordinateSystemView, axisDefinition);
            }

            // Any orientation other than Vertical or Horizontal also yields null.
            if (axisDefinition._orientation != Orientation.Horizontal)
            {
                return null;
            }

            return new _HorizontalPolygonalAxisView(cartesianCoordinateSystemView, axisDefinition);
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "IAxisViewBuilder")
            {
                return this;
            }
            return null;
        }
    }
}
