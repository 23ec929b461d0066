/*
 * Stateless factory whose shared _viewBuilder instance turns a layout view and a definition into a
 * new _XyCartesianCoordinateSystemView on each call.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _XyCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
  {
    public static readonly _XyCartesianCoordinateSystemViewBuilder _viewBuilder = new _XyCartesianCoordinateSystemViewBuilder();

    public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
    {
      return new _XyCartesianCoordinateSystemView(layoutView, definition);
    }
  }
}
