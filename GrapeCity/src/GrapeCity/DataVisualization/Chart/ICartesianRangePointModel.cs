/*
 * Cartesian point model that adds read-only upper and lower values of DataValueType.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianRangePointModel : ICartesianPointModel, IPointModel, IViewModel, IModel, IQueryInterface
	{
		DataValueType upper { get; }
		DataValueType lower { get; }
	}
}
