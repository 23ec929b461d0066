/*
 * Takes a rectangle and a swap flag and returns a laid-out rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarRectangleDataPointViewLayout : IQueryInterface
	{
		IRectangle layout(IRectangle rectangle, bool swap);
	}
}
