/*
 * Turns an axis definition into a radial chart axis view: a horizontal orientation gets the
 * horizontal radial view and a vertical one gets the circle axis view. Non-Cartesian coordinate
 * system views and other orientations return null.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _RadialAxisViewBuilder : IAxisViewBuilder, IQueryInterface
  {
    public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
    {
      ICartesianCoordinateSystemView cartesianCoordinateSystemView = coordinateSystemView as ICartesianCoordinateSystemView;
      if (cartesianCoordinateSystemView == null)
      {
        return null;
      }
      if (axisDefinition._orientation == Orientation.Horizontal)
      {
        return new _HorizontalRadialAxisView(cartesianCoordinateSystemView, axisDefinition);
      }
      else if (axisDefinition._orientation == Orientation.Vertical)
      {
        return new _VerticalCircleAxisView(cartesianCoordinateSystemView, axisDefinition);
      }
      return null;
    }
  
    public IQueryInterface queryInterface(string name)
    {
      // Lookups succeed only for the name "IAxisViewBuilder"; any other name returns null.
      if (name == "IAxisViewBuilder")
      {
        return this;
      }
      return null;
    }
  }
}
