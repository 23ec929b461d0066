/*
 * A hierarchical point data model that is also a tree node and a grouping over DataValueType, and
 * that can return its hierarchical plot data model.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRootHierarchicalPointDataModel : IBaseHierarchicalPointDataModel, IPointDataModel, IDataModel, IQueryInterface, ITreeNode<IBaseHierarchicalPointDataModel>, IGrouping<DataValueType>
    {
        IHierarchicalPlotDataModel _plot();
    }
}
