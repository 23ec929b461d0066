using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// @exclude
    /// </summary>
    public class _XyParallelCoordinateSystemDefinition : _BaseParallelCoordinateSystemDefinition {

        /// <summary>
        /// @internal
        /// </summary>
        public const string _horizontalType = "HorizontalParallelXy";

        /// <summary>
        /// @internal
        /// </summary>
        public const string _verticalType = "VerticalParallelXy";

    }

}
