using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// @exclude
    /// </summary>
    public class _PolarCoordinateSystemDefinition : _BaseCoordinateSystemDefinition, IPolarCoordinateSystemDefinition {

        /// <summary>
        /// @internal
        /// </summary>
        public const string _type = "Polar";

    }

}
