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

        /// <summary>
        /// Polar systems pass their own type and view builder through.
        /// </summary>
        public _PolarCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder)
            : base(layoutDefinition, type, hAlign, vAlign, coordinateSystemViewBuilder)
        {
        }

    }

}
