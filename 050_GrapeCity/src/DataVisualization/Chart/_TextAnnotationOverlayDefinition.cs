/*
 * Decides whether a text annotation overlay can be drawn on a plot view, and which view class
 * draws it. It accepts only options whose type is "Text" and whose pointPath is set. Paths that
 * parse as coordinate values go to a coordinate-based cartesian view. Paths that parse as
 * data-point paths go to a point-based view chosen by the plot view's kind. Legend items come from
 * a separate builder obtained through queryInterface.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAnnotationOverlayDefinition : _BaseAnnotationOverlayDefinition<ITextGroupOverlayOption>, ITextAnnotationOverlayDefinition, IAnnotationOverlayDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
    {
        public _TextAnnotationOverlayDefinition(IPlotDefinition plotDefinition, ITextGroupOverlayOption option) : base(plotDefinition, option)
        {
        }
        public ITextGroupOverlayOption _textGroupOverlayOption()
        {
            return this._option;
        }
        /// <summary>
        /// Returns null whenever the option or the plot view does not fit, so the caller gets no
        /// overlay view rather than an error.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            ITextGroupOverlayOption _ITextGroupOverlayOption = this._textGroupOverlayOption();
            if (!(_ITextGroupOverlayOption.type == "Text"))
            {
                return null;
            }
            string expression = _ITextGroupOverlayOption.pointPath;
            if (expression == null || !(expression != ""))
            {
                return null;
            }
            // The coordinate-expression parse is tried first, so a path that both builders accept
            // is treated as a coordinate. Such paths need a cartesian view that is not a text
            // cartesian view.
            if (_CoordinateValueExpressionBuilder._defaultBuilder._build(expression) != null)
            {
                if (plotView is ITextCartesianPlotView || !(plotView is ICartesianPlotView))
                {
                    return null;
                }
                return new _TextCoordinateCartesianAnnotationOverlayView(plotView as ICartesianPlotView, this);
            }
            if (_DataPointPointPathExpressionBuilder._defaultBuilder._build(expression) == null)
            {
                return null;
            }
            // Text cartesian views are tested before general cartesian views, so a view
            // implementing both gets the text-point view.
            if (plotView is ITextCartesianPlotView)
            {
                return new _TextPointAnnotationOverlayView(plotView, this);
            }
            if (plotView is ICartesianPlotView)
            {
                return new _CartesianPointTextAnnotationOverlayView(plotView as ICartesianPlotView, this);
            }
            return null;
        }
        /// <summary>
        /// Only "IOverlayLegendItemsBuilder" is answered, and each call creates a new builder bound
        /// to this definition.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name != "IOverlayLegendItemsBuilder")
            {
                return null;
            }
            return new _TextAnnotationOverlayLegendItemsBuilder(this);
        }
    }
}
