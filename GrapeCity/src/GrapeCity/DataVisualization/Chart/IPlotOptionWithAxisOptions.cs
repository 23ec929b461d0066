/*
 * Pairs one plot option with its axis options so both can be passed on as a single value.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotOptionWithAxisOptions
	{
		IPlotOption _plotOption { get; }
		List<IAxisOption> _axisOptions { get; }
	}
}
