/*
 * Decides for each point view whether it should be shown and answers with a boolean.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointVisibilityPolicy
	{
		bool _shouldVisible(IPointView pointView);
	}
}
