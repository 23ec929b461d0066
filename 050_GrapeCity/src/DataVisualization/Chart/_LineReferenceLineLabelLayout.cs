/*
 * Places the label of a straight reference line against the line's screen endpoints, according to
 * the configured label position. The label is measured first, then a rectangle of its size is
 * positioned, and the label view is laid out in it. The option's axis, combined with the plot's
 * swapped-axes flag, decides whether the line is treated as horizontal or vertical on screen.
 * Nothing is laid out when either coordinate list is missing or holds fewer than two values.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using static GrapeCity.DataVisualization.TypeScript.Math;
using Math = System.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineReferenceLineLabelLayout : IReferenceLineLabelLayout
    {
        private readonly IOverlayLabelOption _labelOption;

        private readonly IReferenceLineCartesianOverlayItemView _referenceLine;

        public _LineReferenceLineLabelLayout(IReferenceLineCartesianOverlayItemView referenceLine)
        {
            this._labelOption = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this._referenceLine = referenceLine;
        }

        public void layout(IRender render, IRenderContext context)
        {
            var referenceLine = this._referenceLine;
            var labelOption = this._labelOption;
            // The axis comes from the same overlay option as the label settings, and it decides
            // the line's orientation together with swapAxes.
            var axis = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.axis;
            var swapAxes = referenceLine._getCartesianGroupView()._getCartesianPlotView()._swapAxes();
            var labelView = referenceLine._labelView();
            // Measuring happens before the coordinate checks below, so it runs even when they
            // return early.
            var labelMeasureResult = labelView._measure(render);
            var labelSize = labelMeasureResult._size;
            var labelRectangle = new Rect(0, 0, labelSize.width, labelSize.height);
            var isYAxis = axis == AxisType.Y;
            var position = labelOption.position;
            var lineWidth = referenceLine.getStrokeWidth().Value;
            // Screen coordinates of the line's endpoints; only indexes 0 and 1 are read.
            var xs = referenceLine._xs();
            var ys = referenceLine._ys();
            if (xs == null)
            {
                return;
            }
            if (ys == null)
            {
                return;
            }
            if (xs.Count < 2)
            {
                return;
            }
            if (ys.Count < 2)
            {
                return;
            }

            // True for a Y-axis line without swapped axes or an X-axis line with them, where the
            // line runs along x at height ys[1]. When both flags agree, the line runs along y at
            // xs[0].
            if (swapAxes ^ isYAxis)
            {
                // The endpoints are ordered with Min and Max, so Left and Right do not depend on
                // which endpoint comes first.
                var axis1Position = Math.Min(xs[0], xs[1]);
                var axis1Position1 = Math.Max(xs[0], xs[1]);

                switch (position)
                {
                    // Top positions put the label's bottom edge on ys[1] - lineWidth/2, just above
                    // the stroke. Example: ys[1]=120, lineWidth=2, h=10 gives top 109.
                    case OverlayLabelPosition.TopLeft:
                        labelRectangle.left = axis1Position;
                        labelRectangle.top = ys[1] - lineWidth / 2 - labelRectangle.height;
                        break;
                    case OverlayLabelPosition.TopCenter:
                        // Centred between the endpoints. Example: xs=[300, 50], w=40 gives left
                        // 155.
                        labelRectangle.left = (axis1Position + axis1Position1) / 2 - labelRectangle.width / 2;
                        labelRectangle.top = ys[1] - lineWidth / 2 - labelRectangle.height;
                        break;
                    case OverlayLabelPosition.TopRight:
                        // Right-aligned to the far endpoint. Example: xs=[300, 50], w=40 gives
                        // left 260.
                        labelRectangle.left = axis1Position1 - labelRectangle.width;
                        labelRectangle.top = ys[1] - lineWidth / 2 - labelRectangle.height;
                        break;
                    // Bottom positions put the label's top edge on ys[1] + lineWidth/2, just below
                    // the stroke.
                    case OverlayLabelPosition.BottomLeft:
                        labelRectangle.left = axis1Position;
                        labelRectangle.top = ys[1] + lineWidth / 2;
                        break;
                    case OverlayLabelPosition.BottomCenter:
                        labelRectangle.left = (axis1Position + axis1Position1) / 2 - labelRectangle.width / 2;
                        labelRectangle.top = ys[1] + lineWidth / 2;
                        break;
                    // Middle positions centre the label vertically on the line itself and ignore
                    // the stroke width.
                    case OverlayLabelPosition.MiddleLeft:
                        labelRectangle.left = axis1Position;
                        labelRectangle.top = ys[1] - labelRectangle.height / 2;
                        break;
                    case OverlayLabelPosition.MiddleRight:
                        labelRectangle.left = axis1Position1 - labelRectangle.width;
                        labelRectangle.top = ys[1] - labelRectangle.height / 2;
                        break;
                    case OverlayLabelPosition.MiddleCenter:
                        labelRectangle.left = (axis1Position + axis1Position1) / 2 - labelRectangle.width / 2;
                        labelRectangle.top = ys[1] - labelRectangle.height / 2;
                        break;
                    case OverlayLabelPosition.BottomRight:
                    // BottomRight and any unlisted position get right-aligned placement below the
                    // line.
                    default:
                        labelRectangle.left = axis1Position1 - labelRectangle.width;
                        labelRectangle.top = ys[1] + lineWidth / 2;
                        break;
                }
            }
            else
            {
                // Span of the line along y. Top aligns to the smaller y and Bottom to the larger
                // y, whichever endpoint holds it.
                var axis2Position = Math.Min(ys[0], ys[1]);
                var axis2Position1 = Math.Max(ys[0], ys[1]);

                switch (position)
                {
                    case OverlayLabelPosition.TopLeft:
                        // Left positions put the label's right edge on xs[0] - lineWidth/2, clear
                        // of the stroke.
                        labelRectangle.left = xs[0] - labelRectangle.width - lineWidth / 2;
                        labelRectangle.top = axis2Position;
                        break;
                    case OverlayLabelPosition.TopCenter:
                        // Center positions centre the label horizontally on the line and ignore
                        // the stroke width.
                        labelRectangle.left = xs[0] - labelRectangle.width / 2;
                        labelRectangle.top = axis2Position;
                        break;
                    case OverlayLabelPosition.TopRight:
                        // Right positions start the label at xs[0] + lineWidth/2.
                        labelRectangle.left = xs[0] + lineWidth / 2;
                        labelRectangle.top = axis2Position;
                        break;
                    case OverlayLabelPosition.BottomLeft:
                        labelRectangle.left = xs[0] - labelRectangle.width - lineWidth / 2;
                        // Bottom positions align the label's bottom edge with the larger y end.
                        labelRectangle.top = axis2Position1 - labelRectangle.height;
                        break;
                    case OverlayLabelPosition.BottomCenter:
                        labelRectangle.left = xs[0] - labelRectangle.width / 2;
                        labelRectangle.top = axis2Position1 - labelRectangle.height;
                        break;
                    case OverlayLabelPosition.MiddleLeft:
                        labelRectangle.left = xs[0] - labelRectangle.width - lineWidth / 2;
                        // Middle positions centre the label between the ends. Example: ys=[200,
                        // 20], lineWidth=4, label 30x12, xs[0]=80 gives left 48 and top 104 for
                        // MiddleLeft.
                        labelRectangle.top = (axis2Position + axis2Position1) / 2 - labelRectangle.height / 2;
                        break;
                    case OverlayLabelPosition.MiddleRight:
                        labelRectangle.left = xs[0] + lineWidth / 2;
                        labelRectangle.top = (axis2Position + axis2Position1) / 2 - labelRectangle.height / 2;
                        break;
                    case OverlayLabelPosition.MiddleCenter:
                        labelRectangle.left = xs[0] - labelRectangle.width / 2;
                        labelRectangle.top = (axis2Position + axis2Position1) / 2 - labelRectangle.height / 2;
                        break;
                    case OverlayLabelPosition.BottomRight:
                    // BottomRight and any unlisted position go right of the line, flush with the
                    // larger y end.
                    default:
                        labelRectangle.left = xs[0] + lineWidth / 2;
                        labelRectangle.top = axis2Position1 - labelRectangle.height;
                        break;
                }
            }

            // The label is laid out unrotated, at the rectangle computed by whichever branch ran.
            labelView._layout(render, labelRectangle, context);
        }
    }
}
