/*
 * View model that returns the tooltip model related to a given x, y position.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IQueryShowTooltipModel : IViewModel
	{
		IShowTooltipModel queryRelatedTooltipViewModel(double x, double y);
	}

}
