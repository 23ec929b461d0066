/*
 * Point-level data model linked to its plot, group and settable series, returning an optional
 * value, a detail value, an x dimension value and a list of y dimension values.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPointDataModel : IPointDataModel, IDataModel, IQueryInterface
	{
		ICartesianPlotDataModel _plot();
		ICartesianGroupDataModel _group();
		ICartesianSeriesDataModel _getSeries();
		void _setSeries(ICartesianSeriesDataModel series);
		double? _value();
		IDetailValue _detailValue();
		IDimensionValue _xValue();
		List<IDimensionValue> _yValues();
	}
}
