/*
 * Pairs a category value of DataValueType with a list of point models.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ICategoryValueModel : IQueryInterface
	{
		DataValueType value { get; }
		List<IPointModel> points { get; }
	}
}
