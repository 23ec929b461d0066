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

        /// <summary>
        /// The type tells the horizontal layout from the vertical one; a null view builder takes the x-y parallel one.
        /// </summary>
        public _XyParallelCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder = null)
            : base(layoutDefinition, type, hAlign, vAlign, coordinateSystemViewBuilder ?? _XyParallelCoordinateSystemViewBuilder._viewBuilder)
        {
        }

    }

}
