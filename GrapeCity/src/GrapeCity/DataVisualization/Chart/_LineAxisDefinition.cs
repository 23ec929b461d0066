using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Definition of a line axis of a Cartesian coordinate system (written from its callers, which pass no view builder of their own):
    /// its view is built by _LineAxisViewBuilder unless another builder is given.
    /// </summary>
    public class _LineAxisDefinition : _AxisDefinition
    {
        public _LineAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IAxisOption option, Orientation orientation, IAxisViewBuilder axisViewBuilder)
            : base(coordinateSystemDefinition, option, orientation, axisViewBuilder ?? new _LineAxisViewBuilder())
        {
        }
    }
}
