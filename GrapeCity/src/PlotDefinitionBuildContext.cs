/*
 * Carries the coordinate system definitions handed to plot definition building; the list is set in
 * the constructor and then only read.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

internal class PlotDefinitionBuildContext : IPlotDefinitionBuildContext
{
	public PlotDefinitionBuildContext(List<ICoordinateSystemDefinition> coordinateSystemDefinitions)
	{
		this._coordinateSystemDefinitions = coordinateSystemDefinitions;
	}

	public List<ICoordinateSystemDefinition> _coordinateSystemDefinitions { get; private set; }
}
