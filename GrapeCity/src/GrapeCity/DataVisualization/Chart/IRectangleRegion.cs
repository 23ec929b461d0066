/*
 * Read-only rectangular region given by left, top, width and height.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangleRegion : IRegion
	{
		double left { get; }
		double top { get; }
		double width { get; }
		double height { get; }
	}
}
