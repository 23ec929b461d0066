/*
 * Gives access to an axis title's model through the title method.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisTitle : IQueryInterface
	{
		IAxisTitleModel title();
	}
}
