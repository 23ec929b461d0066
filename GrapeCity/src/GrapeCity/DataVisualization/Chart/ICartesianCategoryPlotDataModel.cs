/*
 * Cartesian plot data model that also exposes its category models as dimension value groups.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianCategoryPlotDataModel : ICartesianPlotDataModel
	{
		List<IDimensionValueGroup> categoryModels { get; }
	}
}
