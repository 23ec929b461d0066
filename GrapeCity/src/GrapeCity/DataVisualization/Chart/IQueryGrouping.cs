/*
 * Grouping node in a tree, keyed by DataValueType, that is also a data model and carries an item
 * and a field definition.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IQueryGrouping : ITreeNode<IQueryGrouping>, IGrouping<DataValueType>, IDataModel
	{
		object item { get; }
		IDataFieldDefinition definition { get; }
	}
}
