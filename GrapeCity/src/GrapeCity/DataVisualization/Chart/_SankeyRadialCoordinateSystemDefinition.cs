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

        /// <summary>
        /// Views are built by the radial Sankey view builder.
        /// </summary>
        public _SankeyRadialCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
            : base(layoutDefinition, type, hAlign, vAlign, _SankeyRadialCoordinateSystemViewBuilder._defaultBuilder)
        {
        }

    }

}
