/*
 * Turns an axis definition into a polygonal axis view, choosing the horizontal or vertical view
 * class by the definition's orientation, and answers interface lookups by name.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _PolygonalAxisViewBuilder : IAxisViewBuilder, IQueryInterface
  {
    public IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition)
    {
      ICartesianCoordinateSystemView cartesianCoordinateSystemView = coordinateSystemView as ICartesianCoordinateSystemView;
      // A coordinate system view that is not Cartesian cannot host this axis, so null is returned
      // instead of a view.
      if (cartesianCoordinateSystemView == null)
      {
        return null;
      }
      if (axisDefinition._orientation == Orientation.Horizontal)
      {
        return new _HorizontalPolygonalAxisView(cartesianCoordinateSystemView, axisDefinition);
      }
      else if (axisDefinition._orientation == Orientation.Vertical)
      {
        return new _VerticalPolygonalAxisView(cartesianCoordinateSystemView, axisDefinition);
      }
      return null;
    }
  
    public IQueryInterface queryInterface(string name)
    {
      // Only the exact name "IAxisViewBuilder" returns this builder; any other name returns null.
      if (name == "IAxisViewBuilder")
      {
        return this;
      }
      return null;
    }
  }
}
