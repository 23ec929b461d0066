using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Definition of a category axis of a text chart (written from its callers, which pass no view builder of their own):
    /// its view is built by _TextAxisViewBuilder unless another builder is given.
    /// </summary>
    public class _TextAxisDefinition : _AxisDefinition
    {
        public _TextAxisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IAxisOption option, Orientation orientation, IAxisViewBuilder axisViewBuilder)
            : base(coordinateSystemDefinition, option, orientation, axisViewBuilder ?? new _TextAxisViewBuilder())
        {
        }
    }
}
