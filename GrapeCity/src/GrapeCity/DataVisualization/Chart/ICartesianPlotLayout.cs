/*
 * Lays out a cartesian plot view, with a separate percentage-wise pass.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotLayout : IQueryInterface
	{
		void _layout(ICartesianPlotView plotView);
		void _percentagewise(ICartesianPlotView plotView);
	}
}
