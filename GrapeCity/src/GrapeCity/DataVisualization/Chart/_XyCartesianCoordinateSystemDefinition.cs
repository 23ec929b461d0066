using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// @exclude
    /// </summary>
    public class _XyCartesianCoordinateSystemDefinition : _BaseCoordinateSystemDefinition {

        /// <summary>
        /// @internal
        /// </summary>
        public const string _type = "CartesianXy";

        /// <summary>
        /// A null view builder takes the x-y cartesian one.
        /// </summary>
        public _XyCartesianCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder = null)
            : base(layoutDefinition, _type, hAlign, vAlign, coordinateSystemViewBuilder ?? _XyCartesianCoordinateSystemViewBuilder._viewBuilder)
        {
        }

    }

}
