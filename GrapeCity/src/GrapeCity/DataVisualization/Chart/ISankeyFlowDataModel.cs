/*
 * Holds one flow's data: the source and target node values, and a weight that may be null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public interface ISankeyFlowDataModel : IPointDataModel, IDataModel, IQueryInterface
    {
        Options.DataValueType _source { get; }

        Options.DataValueType _target { get; }

        double? _weight { get; }
    }
}
