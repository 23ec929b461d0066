using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// @exclude
    /// </summary>
    public class _MirrorXyCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition {

        /// <summary>
        /// @internal
        /// </summary>
        public const string _type = "MirrorCartesianXy";

    }

}
