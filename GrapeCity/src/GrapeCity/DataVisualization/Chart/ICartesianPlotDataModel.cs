/*
 * Plot data model that lists its series and groups, returns its cartesian plot definition, and
 * gives a total for a point by category value, by details value, or overall.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPlotDataModel : IPlotDataModel, IDataModel, IQueryInterface
	{
		List<ICartesianSeriesDataModel> _seriesList();
		ICartesianPlotDefinition _cartesianPlotDefinition();
		List<ICartesianGroupDataModel> _groups();
		double _totalValueByCategoryValue(ICartesianPointDataModel point);
		double _totalValueByDetailsValue(ICartesianPointDataModel point);
		double _totalValue(ICartesianPointDataModel point);
	}
}
