/*
 * Stateless factory whose shared _viewBuilder instance turns a layout view and a definition into a
 * _RadialCartesianCoordinateSystemView; the radial definition hands this instance to its base.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _RadialCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
  {
    public static readonly _RadialCartesianCoordinateSystemViewBuilder _viewBuilder = new _RadialCartesianCoordinateSystemViewBuilder();

    public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
    {
      return new _RadialCartesianCoordinateSystemView(layoutView, definition);
    }
  }
}
