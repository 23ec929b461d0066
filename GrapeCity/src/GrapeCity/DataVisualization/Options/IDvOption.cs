/*
 * Root of the option tree: the plot list, chart config, data sets and transforms.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options
{
	public interface IDvOption : IOption
	{
		List<IPlotOption> plots { get; set; }
		IConfigOption config { get; set; }
		List<IDataOption> data { get; set; }
		List<ITransformOption> transform { get; set; }
	}
}
