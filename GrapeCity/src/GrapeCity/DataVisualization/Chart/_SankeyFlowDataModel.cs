/*
 * Holds one Sankey flow as a point data model: the source and target node values plus an optional
 * weight, set once in the constructor on top of the data slices handed to the base class.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyFlowDataModel : _PointDataModel, ISankeyFlowDataModel
    {
        public _SankeyFlowDataModel(IDataSlices dataSlices, DataValueType source, DataValueType target, double? weight) : base(dataSlices)
        {
            this._source = source;
            this._target = target;
            this._weight = weight;
        }

        public DataValueType _source { get; private set; }

        public DataValueType _target { get; private set; }

        public double? _weight { get; private set; }
    }
}
