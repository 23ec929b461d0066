/*
 * Setter-only layout hooks that set the radius and center of a polar coordinate system.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolarCoordinateSystemLayoutModel : IQueryInterface
	{
		void _setRadius(double value);
		void _setCenter(IPoint value);
	}
}
