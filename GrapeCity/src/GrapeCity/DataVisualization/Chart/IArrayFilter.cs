/*
 * Filters a List of T and returns the resulting list.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IArrayFilter<T>
	{
		List<T> _filter(List<T> list);
	}
}
