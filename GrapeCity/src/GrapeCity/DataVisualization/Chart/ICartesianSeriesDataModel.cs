/*
 * Series-level data model that is also a grouping over data values. It returns its value
 * definition, detail value and detail, a settable gradient color scale, series style, points,
 * group, index and plot, plus a nulls flag and an optional symbols flag.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianSeriesDataModel : ISeriesDataModel, IDataModel, IQueryInterface, IGrouping<DataValueType>
	{
		IValueEncodingDefinition _valueDefinition();
		IDetailValue _detailValue();
		ILinearGradientColorScale _getGradientColorScale();
		void _setGradientColorScale(ILinearGradientColorScale value);
		ISeriesStyleOption _seriesStyle();
		DataValueType _detail();
		List<ICartesianPointDataModel> points();
		ICartesianGroupDataModel _group();
		int _index();
		bool _isNulls();
		ICartesianPlotDataModel plot();
		bool? _symbols();
	}
}
