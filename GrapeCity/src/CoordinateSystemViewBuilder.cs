/*
 * Supplies one shared builder that turns a layout view and a coordinate system definition into a
 * new XY coordinate system view on each call.
 */
using GrapeCity.DataVisualization.Chart;

internal class CoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
{
	public static readonly CoordinateSystemViewBuilder Instance = new CoordinateSystemViewBuilder();

	public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
	{
		return new _XyCoordinateSystemView(layoutView, definition);
	}
}
