using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// @exclude
    /// </summary>
    public class _SankeyRadialCoordinateSystemDefinition : _PolarCoordinateSystemDefinition, ISankeyRadialCoordinateSystemDefinition {

        /// <summary>
        /// @internal
        /// </summary>
        public new const string _type = "SankeyRadial";

    }

}
