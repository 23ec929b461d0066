/*
 * Wraps a text-group overlay option as an annotation overlay definition and picks the view that
 * draws it. _buildOverlayView looks only at options whose type is "Text" and whose pointPath is
 * non-empty. A path that parses as a coordinate-value expression gets a coordinate view, but only
 * on a cartesian plot that is not a text cartesian plot. A path that parses as a data-point path
 * gets a point view, with one class for text cartesian plots and another for other cartesian
 * plots. Every other case returns null. queryInterface hands out a legend items builder for this
 * definition.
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
            return _option;
        }

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            var item = _textGroupOverlayOption();

            // The comparison is exact and case-sensitive, so "text" or "TEXT" yields no view.
            if (item.type == "Text")
            {
                var pointPath = item.pointPath;

                if (pointPath != null && pointPath != "")
                {
                    // The coordinate parse is tried first, so a path that both builders accept
                    // counts as a coordinate path. On a text cartesian plot that case returns null
                    // instead of trying the data-point branch.
                    if (_CoordinateValueExpressionBuilder._defaultBuilder._build(pointPath) != null)
                    {
                        if (!(plotView is ITextCartesianPlotView) && plotView is ICartesianPlotView)
                        {
                            return new _TextCoordinateCartesianAnnotationOverlayView(plotView as ICartesianPlotView, this);
                        }
                    }
                    else if (_DataPointPointPathExpressionBuilder._defaultBuilder._build(pointPath) != null)
                    {
                        // This is checked before ICartesianPlotView, so a text cartesian view gets
                        // the text point view even if it also implements the cartesian interface.
                        if (plotView is ITextCartesianPlotView)
                        {
                            return new _TextPointAnnotationOverlayView(plotView, this);
                        }
                        else if (plotView is ICartesianPlotView)
                        {
                            return new _CartesianPointTextAnnotationOverlayView(plotView as ICartesianPlotView, this);
                        }
                    }
                }
            }

            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Each request builds a new builder, and any other name returns null.
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _TextAnnotationOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
