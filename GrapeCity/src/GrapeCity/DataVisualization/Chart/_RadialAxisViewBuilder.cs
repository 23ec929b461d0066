/*
 * Builds the view for a radial axis definition on a Cartesian coordinate system view. A horizontal
 * definition becomes a _HorizontalRadialAxisView and a vertical one a _VerticalCircleAxisView.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Runtime.CompilerServices;

    public class _RadialAxisViewBuilder : IAxisViewBuilder, IQueryInterface
    {
        public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
        {
            ICartesianCoordinateSystemView view = coordinateSystemView as ICartesianCoordinateSystemView;
            // The cast result is used only inside this branch, where the type test guarantees it
            // is not null.
            if (coordinateSystemView is ICartesianCoordinateSystemView)
            {
                switch (axisDefinition._orientation)
                {
                    case Orientation.Horizontal:
                        return new _HorizontalRadialAxisView(view, axisDefinition);
                    case Orientation.Vertical:
                        return new _VerticalCircleAxisView(view, axisDefinition);
                }
            }
            // Reached when the view is not Cartesian or the orientation is neither Horizontal nor
            // Vertical; the caller gets no axis view.
            return null;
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
