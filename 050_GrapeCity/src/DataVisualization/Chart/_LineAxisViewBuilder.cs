/*
 * Builds a line axis view, but only for Cartesian coordinate system views. It picks a vertical or
 * horizontal view class from the axis definition's orientation.
 */
using GrapeCity.DataVisualization.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
  using Options;

  public class _LineAxisViewBuilder : IAxisViewBuilder, IQueryInterface
  {
    public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
    {
      ICartesianCoordinateSystemView cartesianCoordinateSystemView =
        coordinateSystemView as ICartesianCoordinateSystemView;

      // A view that does not implement ICartesianCoordinateSystemView gets no axis view.
      if (cartesianCoordinateSystemView == null)
      {
        return null;
      }

      switch (axisDefinition._orientation)
      {
        case Orientation.Vertical:
          // The generic argument is ICoordinateSystemView, while the constructor receives the
          // Cartesian-cast view.
          return new _VerticalLineAxisView<ICoordinateSystemView>(cartesianCoordinateSystemView,
            axisDefinition);
        case Orientation.Horizontal:
          return new _HorizontalLineAxisView<ICoordinateSystemView>(cartesianCoordinateSystemView,
            axisDefinition);
      }

      // Reached for any orientation other than Vertical or Horizontal.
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
