using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Definition of a axis of a radial parallel coordinate system (written from its callers, which pass no view builder of their own):
    /// its view is built by _RadialParallelAxisViewBuilder unless another builder is given.
    /// </summary>
    public class _RadialParallelAxisDefinition : _AxisDefinition
    {
        public _RadialParallelAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IAxisOption option, Orientation orientation, IAxisViewBuilder axisViewBuilder)
            : base(coordinateSystemDefinition, option, orientation, axisViewBuilder ?? new _RadialParallelAxisViewBuilder())
        {
        }
    }
}
