/*
 * Builds an ICartesianPlotLayout for a plot view, taking the list of config plugin options as
 * input.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotLayoutBuilder : IQueryInterface
	{
		ICartesianPlotLayout buildPlotLayout(ICartesianPlotView plotView, List<IConfigPluginOption> pluginOptions);
	}
}
