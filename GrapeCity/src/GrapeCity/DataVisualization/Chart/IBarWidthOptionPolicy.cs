/*
 * Turns an optional bar width option, together with the plot model, into a plain double.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarWidthOptionPolicy
	{
		double buildBarWidthOption(IPlotModel plotModel, double? barWidthOption);
	}
}
