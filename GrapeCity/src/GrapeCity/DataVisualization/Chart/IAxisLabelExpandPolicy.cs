/*
 * Returns an IRectangle for a given line axis view.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabelExpandPolicy : IQueryInterface
	{
		IRectangle _expand(ILineAxisView axisView);
	}
}
