/*
 * Builds each query grouping as an _ItemsQueryGrouping from its key, slices, parent and field
 * definition, and adds no logic of its own.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ItemsQueryGroupingBuilder : IGroupingBuilder<DataValueType, IQueryGrouping>
	{
		public IQueryGrouping _buildGrouping(DataValueType key, IDataSlices dataSlices, IQueryGrouping parent, IDataFieldDefinition definition)
		{
			return new _ItemsQueryGrouping(key, dataSlices, parent, definition);
		}
	}
}
