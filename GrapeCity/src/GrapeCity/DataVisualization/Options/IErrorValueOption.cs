/*
 * Optional positive and negative error amounts for one error value.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public interface IErrorValueOption : IOption
	{
		double? positive { get; set; }
		double? negative { get; set; }
	}
}
