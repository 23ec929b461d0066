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

        /// <summary>
        /// A null view builder takes the mirrored x-y cartesian one.
        /// </summary>
        public _MirrorXyCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder = null)
            : base(layoutDefinition, _type, hAlign, vAlign, coordinateSystemViewBuilder ?? _MirrorXyCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }

    }

}
