/*
 * Layout definition for a list of plots, holding its axis options and coordinate system
 * definitions; IPlotDefinitionBuilder._buildPlotDefinition receives it as the layout.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotListLayoutDefinition : ILayoutDefinition, IDefinition
	{
		List<IAxisOption> _axisOptions { get; }
		List<ICoordinateSystemDefinition> _coordinateSystemDefinitions { get; }
}
}
