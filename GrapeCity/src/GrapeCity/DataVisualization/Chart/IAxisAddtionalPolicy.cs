/*
 * Applies an extra policy to one axis view, given all axis views and a plugin option.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisAddtionalPolicy : IQueryInterface
	{
		void apply(IAxisView axisView, List<IAxisView> axisViews, IConfigPluginOption pluginOption);
	}
}
