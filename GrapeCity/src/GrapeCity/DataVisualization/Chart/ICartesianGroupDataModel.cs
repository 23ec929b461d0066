/*
 * Group-level data model that returns two dimensions through X and Y, its full and filtered series
 * lists, its points, and two value encoding definitions.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianGroupDataModel : IDataModel, IQueryInterface
	{
		IDimension X();
		IDimension Y();
		List<ICartesianSeriesDataModel> _seriesList();
		List<ICartesianSeriesDataModel> _filteredSeriesList();
		List<ICartesianPointDataModel> _points();
		IValueEncodingDefinition _xValueDefinition();
		IValueEncodingDefinition _yValueDefinition();
	}
}
