/*
 * Builds an IAxisView for a coordinate system view from an axis definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisViewBuilder : IQueryInterface
	{
		IAxisView buildAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition);
	}
}
