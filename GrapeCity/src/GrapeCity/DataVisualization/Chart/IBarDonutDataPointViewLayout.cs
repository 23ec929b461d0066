/*
 * Takes a donut shape and a swap flag and returns a laid-out donut shape.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarDonutDataPointViewLayout : IQueryInterface
	{
		IDonutShape layout(IDonutShape donut, bool swap);
	}
}
