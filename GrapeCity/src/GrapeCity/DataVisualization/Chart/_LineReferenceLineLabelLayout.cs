/*
 * Computes where the label of a straight cartesian reference line is drawn. The constructor keeps
 * the line view and the label options from its overlay definition. `layout` measures the label
 * view and reads the line's two screen endpoints. It then places a label-sized rectangle at one of
 * nine anchors, relative to either a horizontal or a vertical line, and lays the label view out in
 * that rectangle. If either endpoint list is missing or holds fewer than two values, the label is
 * not laid out.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using Math = GrapeCity.DataVisualization.TypeScript.Math;

    public class _LineReferenceLineLabelLayout : IReferenceLineLabelLayout
    {
        /// <summary>
        /// Label options from the reference line's overlay definition; only `position` is read
        /// here.
        /// </summary>
        readonly IOverlayLabelOption _option;
        readonly IReferenceLineCartesianOverlayItemView _referenceLine;

        public _LineReferenceLineLabelLayout(IReferenceLineCartesianOverlayItemView referenceLine)
        {
            _option = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            _referenceLine = referenceLine;
        }

        public void layout(IRender render, IRenderContext context)
        {
            var referenceLine = this._referenceLine;
            var option = this._option;
            var axis = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.axis;
            var swapAxes = referenceLine._getCartesianGroupView()._getCartesianPlotView()._swapAxes();
            var labelView = referenceLine._labelView();
            // Measured with a null constraint, so only the label's natural size is used. The
            // rectangle starts at the origin and the switch below sets `left` and `top`.
            var labelSize = labelView._measure(render, null).Size;
            var r = new Rect(0, 0, labelSize.width, labelSize.height);
            // A Y-axis reference line marks one Y value, so it runs horizontally unless the plot
            // swaps its axes. The comparison below handles both combinations.
            var hor = axis == AxisType.Y;
            var position = option.position;
            // Half of this width offsets the label so it clears the drawn thickness of the line,
            // not just its centre.
            var strokeWidth = referenceLine.getStrokeWidth().Value;
            var pxs = referenceLine.XValues();
            var pys = referenceLine.YValues();
            // Both endpoint lists are indexed at 0 and 1 below, so shorter or missing lists skip
            // layout entirely.
            if (pxs == null || pys == null || pxs.Count < 2 || pys.Count < 2)
            {
                return;
            }
            // The line is horizontal on screen: its X endpoints give its extent, and `pys[1]` is
            // taken as its Y. Left, Center and Right align the label within that span. For
            // example, with endpoints 100 and 300 and a width of 40, TopCenter gives a left of 200
            // - 20 = 180.
            if (hor != swapAxes)
            {
                var min = Math.Min(pxs[0], pxs[1]);
                var max = Math.Max(pxs[0], pxs[1]);
                switch (position)
                {
                    case OverlayLabelPosition.TopLeft:
                        r.left = min;
                        // For example, with `pys[1]` = 50, a stroke of 2 and a height of 12, top =
                        // 50 - 1 - 12 = 37. The label's bottom edge then meets the top of the
                        // stroke.
                        r.top = pys[1] - strokeWidth / 2.0 - r.height;
                        break;
                    case OverlayLabelPosition.TopCenter:
                        r.left = (min + max) / 2.0 - r.width / 2.0;
                        r.top = pys[1] - strokeWidth / 2.0 - r.height;
                        break;
                    case OverlayLabelPosition.TopRight:
                        r.left = max - r.width;
                        r.top = pys[1] - strokeWidth / 2.0 - r.height;
                        break;
                    case OverlayLabelPosition.MiddleLeft:
                        r.left = min;
                        r.top = pys[1] - r.height / 2.0;
                        break;
                    case OverlayLabelPosition.MiddleCenter:
                        r.left = (min + max) / 2.0 - r.width / 2.0;
                        r.top = pys[1] - r.height / 2.0;
                        break;
                    case OverlayLabelPosition.MiddleRight:
                        r.left = max - r.width;
                        r.top = pys[1] - r.height / 2.0;
                        break;
                    case OverlayLabelPosition.BottomLeft:
                        r.left = min;
                        r.top = pys[1] + strokeWidth / 2.0;
                        break;
                    case OverlayLabelPosition.BottomCenter:
                        r.left = (min + max) / 2.0 - r.width / 2.0;
                        r.top = pys[1] + strokeWidth / 2.0;
                        break;
                    case OverlayLabelPosition.BottomRight:
                    // Any unlisted position is placed as BottomRight.
                    default:
                        r.left = max - r.width;
                        r.top = pys[1] + strokeWidth / 2.0;
                        break;
                }
            }
            else
            {
                // The line is vertical on screen: its Y endpoints give its extent, and `pxs[0]` is
                // its X. Here Top, Middle and Bottom align the label within the span. Left and
                // Right put it beside the line, outside the stroke.
                var min = Math.Min(pys[0], pys[1]);
                var max = Math.Max(pys[0], pys[1]);
                switch (position)
                {
                    case OverlayLabelPosition.TopLeft:
                        // For example, with `pxs[0]` = 200, a width of 40 and a stroke of 2, left
                        // = 200 - 40 - 1 = 159. The label's right edge then meets the stroke.
                        r.left = pxs[0] - r.width - strokeWidth / 2.0;
                        r.top = min;
                        break;
                    case OverlayLabelPosition.TopCenter:
                        r.left = pxs[0] - r.width / 2.0;
                        r.top = min;
                        break;
                    case OverlayLabelPosition.TopRight:
                        r.left = pxs[0] + strokeWidth / 2.0;
                        r.top = min;
                        break;
                    case OverlayLabelPosition.MiddleLeft:
                        r.left = pxs[0] - r.width - strokeWidth / 2.0;
                        r.top = (min + max) / 2.0 - r.height / 2.0;
                        break;
                    case OverlayLabelPosition.MiddleCenter:
                        r.left = pxs[0] - r.width / 2.0;
                        r.top = (min + max) / 2.0 - r.height / 2.0;
                        break;
                    case OverlayLabelPosition.MiddleRight:
                        r.left = pxs[0] + strokeWidth / 2.0;
                        r.top = (min + max) / 2.0 - r.height / 2.0;
                        break;
                    case OverlayLabelPosition.BottomLeft:
                        r.left = pxs[0] - r.width - strokeWidth / 2.0;
                        r.top = max - r.height;
                        break;
                    case OverlayLabelPosition.BottomCenter:
                        r.left = pxs[0] - r.width / 2.0;
                        r.top = max - r.height;
                        break;
                    case OverlayLabelPosition.BottomRight:
                    default:
                        r.left = pxs[0] + strokeWidth / 2.0;
                        r.top = max - r.height;
                        break;
                }
            }
            // The label view is positioned using the rectangle computed above.
            labelView._layout(render, r, context);
        }
    }
}
