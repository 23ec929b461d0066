/*
 * Axis title view model whose hover flag is both readable and writable.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisTitleModel : IViewModel, IModel, IQueryInterface
	{
		bool hover { get; set; }
	}
}
