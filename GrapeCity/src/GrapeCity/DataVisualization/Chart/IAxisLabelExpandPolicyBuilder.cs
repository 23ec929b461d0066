/*
 * Builds a label expand policy for an axis view from a list of plugin options.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabelExpandPolicyBuilder : IQueryInterface
	{
		IAxisLabelExpandPolicy _buildAxisLabelExpandPolicy(IAxisView axisView, List<IConfigPluginOption> pluginOptions);
	}
}
