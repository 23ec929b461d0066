/*
 * Builds a label layout policy for an axis view from a list of plugin options.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLabelLayoutPolicyBuilder : IQueryInterface
	{
		IAxisLabelLayoutPolicy _buildAxisLabelLayoutPolicy(IAxisView axisView, List<IConfigPluginOption> pluginOptions);
	}
}
