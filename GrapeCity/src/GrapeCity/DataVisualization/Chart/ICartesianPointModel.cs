/*
 * Point view model that exposes its value definition, detail, dimension, optional value, series
 * and index, neighbours through previous and next, max and min flags, and a settable optional
 * offset.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianPointModel : IPointModel, IViewModel, IModel, IQueryInterface
	{
		string valueDefinition { get; }
		DataValueType detail { get; }
		DataValueType dimension { get; }
		double? value { get; }
		ISeriesModel series { get; }
		int index { get; }
		ICartesianPointModel previous { get; }
		ICartesianPointModel next { get; }
		bool isMax { get; }
		bool isMin { get; }
		double? offset { get; set; }
	}
}
