/*
 * Shared base for annotation overlays. The display defaults to Front, and each instance creates a
 * legend overlay definition of type Overlay. A view is built only when the option's pointPath
 * parses as a coordinate-value or data-point expression and the plot is cartesian but not a text
 * cartesian plot; otherwise no view is made.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public abstract class _BaseAnnotationOverlayDefinition<TOption> : _BaseOverlayDefinition<TOption>,
        IAnnotationOverlayDefinition,
        ILegendOverlayDefinition
        where TOption : IAnnotationOverlayOption
    {
        public ILegendDefinition _legendOverlayDefinition { get; private set; }

        public _BaseAnnotationOverlayDefinition(
            IPlotDefinition plotDefinition,
            TOption option
            ) : base(plotDefinition, option, option.display._toNonNullEnum(OverlayDisplay.Front))
        {
            this._legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }

        public IAnnotationOverlayOption _getAnnotationOverlayOption()
        {
            return this._option;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            var overlayOption = this._option;

            var pointPath = overlayOption.pointPath;

            if (pointPath == null || pointPath == "")
            {
                return null;
            }

            // The coordinate-value form is tried first, so a path that both builders accept gets a
            // coordinate-value view.
            if (_CoordinateValueExpressionBuilder._defaultBuilder._build(pointPath) != null)
            {
                if (plotView is ITextCartesianPlotView || !(plotView is ICartesianPlotView))
                {
                    return null;
                }

                return new _CoordinateValueCartesianAnnotationOverlayView(plotView as ICartesianPlotView, this);
            }

            if (_DataPointPointPathExpressionBuilder._defaultBuilder._build(pointPath) != null)
            {
                if (plotView is ITextCartesianPlotView || !(plotView is ICartesianPlotView))
                {
                    return null;
                }

                return new _CartesianPointAnnotationOverlayView(plotView as ICartesianPlotView, this);
            }

            return null;
        }

        /// <summary>
        /// Only the legend items builder is offered; each call makes a new one, and any other name
        /// gives null.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _AnnotationOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
