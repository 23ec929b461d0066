/*
 * Carries shared state into IPlotDefinitionBuilder._buildPlotDefinition: the coordinate system
 * definitions in use while a plot definition is built.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPlotDefinitionBuildContext
	{
		List<ICoordinateSystemDefinition> _coordinateSystemDefinitions { get; }
	}
}
