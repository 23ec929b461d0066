/*
 * An axis step: an optional number paired with an optional date mode.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
	public interface IAxisUnitOption : IOption
	{
		double? value { get; set; }
		DateMode? dateMode { get; set; }
	}
}
