/*
 * Fluent query over data: groupBy, orderBy, filter and aggregate each take a list of options and
 * return an IQuery, so calls can be chained, and query produces the QueryResult.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IQuery
	{
		IQuery groupBy(List<QueryGroupByOption> queryOptions);
		IQuery orderBy(List<QueryOrderByOption> queryOptions);
		IQuery filter(List<QueryFilterOption> queryOptions);
		IQuery aggregate(List<QueryAggregateOption> queryOptions);
		QueryResult query();
	}
}
