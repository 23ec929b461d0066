using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// @exclude
    /// </summary>
    public class _MirrorRadialCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition {

        /// <summary>
        /// @internal
        /// </summary>
        public const string _type = "MirrorCartesianRadial";

        /// <summary>
        /// Views are built by the mirrored radial cartesian view builder.
        /// </summary>
        public _MirrorRadialCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign)
            : base(layoutDefinition, _type, hAlign, vAlign, _MirrorRadialCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }

    }

}
