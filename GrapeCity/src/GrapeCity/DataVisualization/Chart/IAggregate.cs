/*
 * Aggregates a list of items, read through a DataValueType binding, into one DataValueType.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAggregate
	{
		DataValueType _aggregate(List<object> items, IBinding<DataValueType> binding);
	}
}
