/*
 * Passes a list of groupings to the wrapped sorter. A null sorter leaves the list in the order it
 * was built.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemsQueryGroupingsSorter<TKey, TGrouping>
		where TGrouping : IGrouping<TKey>
	{
		private ISorter sorter;
		public _ItemsQueryGroupingsSorter(ISorter sorter)
		{
			this.sorter = sorter;
		}
		public void _sort(List<TGrouping> groupings)
		{
			if (sorter != null)
			{
				sorter._sort(groupings);
			}
		}
	}
}
