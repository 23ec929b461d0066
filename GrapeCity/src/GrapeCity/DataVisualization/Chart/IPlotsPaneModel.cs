/*
 * Layout model of a pane, exposing the models of the plots it holds.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotsPaneModel : ILayoutModel
	{
		List<IPlotModel> plots { get; }
	}

}
