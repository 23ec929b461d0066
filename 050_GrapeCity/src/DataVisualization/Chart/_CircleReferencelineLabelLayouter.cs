/*
 * Places the label of a circular reference line around the plot's centre, either just outside or
 * just inside the ring, and picks the angle the text is drawn at. layout gathers the label view,
 * position, stroke width and radius from the reference-line view and hands them to _setupLayout.
 * _setupLayout measures the text, positions a rectangle of that size, then gives the label view
 * the rectangle's centre, the angle and the rectangle.
 */
using GrapeCity.DataVisualization.Options;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CircleReferencelineLabelLayouter : IReferenceLineLabelLayout
    {
        /// <summary>
        /// Label settings are taken once, at construction, from the option of the owning overlay
        /// definition.
        /// </summary>
        private readonly IOverlayLabelOption _labelOption;

        private readonly ICircleReferenceLineCartesianOverlayItemView _referenceLine;
        public _CircleReferencelineLabelLayouter(ICircleReferenceLineCartesianOverlayItemView referenceLine)
        {
            this._labelOption = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this._referenceLine = referenceLine;
        }

        public void layout(IRender render, IRenderContext context)
        {
            var referenceLine = this._referenceLine;
            var labelOption = this._labelOption;
            this._setupLayout(
                render,
                referenceLine._labelView(),
                labelOption.position,
                referenceLine.getStrokeWidth().Value,
                referenceLine._getRadius(),
                context);
        }

        private void _setupLayout(IRender render, _ReferenceLineLabelView labelView, OverlayLabelPosition position,
            double strokeWidth, double circleRadius, IRenderContext context)
        {
            // Stays 0 for TopCenter and BottomCenter; only the side positions set it.
            var angle = 0.0;
            var textMeasureResult = labelView._measure(render);
            var textSize = textMeasureResult._size;
            var labelRectangle = new Rect(0, 0, textSize.width, textSize.height);

            var plotView = this._referenceLine._getCartesianGroupView()._getCartesianPlotView();
            // Circle centre in plot coordinates; every offset below is measured from it.
            double centerX = plotView._cx (), centerY = plotView._cy ();

            // The ring has no middle slot, so each Middle position is drawn as TopCenter.
            if (position == OverlayLabelPosition.MiddleLeft ||
                position == OverlayLabelPosition.MiddleRight ||
                position == OverlayLabelPosition.MiddleCenter)
            {
                position = OverlayLabelPosition.TopCenter;
            }

            switch (position)
            {
                // Outside the ring on the left. The rectangle's centre x works out to cx - r -
                // sw/2 - h/2, so a label turned by the angle about that centre, h wide, ends at
                // the stroke's outer edge. Example: cx=100, r=30, sw=2, w=40, h=10 gives left 44
                // and centre 64, so the turned label spans 59..69, and 69 = 100 - 31.
                case OverlayLabelPosition.TopLeft:
                    labelRectangle.left = centerX - circleRadius - strokeWidth / 2 - labelRectangle.width + (labelRectangle.width - labelRectangle.height) / 2;
                    labelRectangle.top = centerY - labelRectangle.height / 2;
                    angle = PI * 3 / 2;
                    break;

                // Above the ring, unrotated: the bottom edge lands on cy - r - sw/2, the outer
                // edge of the top of the stroke.
                case OverlayLabelPosition.TopCenter:
                    labelRectangle.left = centerX - labelRectangle.width / 2;
                    labelRectangle.top = centerY - circleRadius - labelRectangle.height - strokeWidth / 2;
                    break;

                // Outside on the right: the centre x is cx + r + sw/2 + h/2, so the turned label
                // starts at the stroke's outer edge.
                case OverlayLabelPosition.TopRight:
                    labelRectangle.left = centerX + circleRadius + strokeWidth / 2 - (labelRectangle.width - labelRectangle.height) / 2;
                    labelRectangle.top = centerY - labelRectangle.height / 2;
                    angle = PI / 2;
                    break;

                // Inside the ring, below its top: the top edge sits at cy - r + sw.
                case OverlayLabelPosition.BottomCenter:
                    labelRectangle.left = centerX - labelRectangle.width / 2;
                    labelRectangle.top = centerY - circleRadius + strokeWidth;
                    break;

                // Inside on the left: the centre x is cx - r + sw + h/2, so the turned label
                // starts sw inside the radius.
                case OverlayLabelPosition.BottomLeft:
                    labelRectangle.left = centerX - circleRadius + strokeWidth - (labelRectangle.width - labelRectangle.height) / 2;
                    labelRectangle.top = centerY - labelRectangle.height / 2;
                    angle = PI * 3 / 2;
                    break;

                // Inside on the right: the centre x is cx + r - sw - h/2, so the turned label ends
                // sw inside the radius.
                case OverlayLabelPosition.BottomRight:
                    labelRectangle.left = centerX + circleRadius - labelRectangle.width - strokeWidth + (labelRectangle.width - labelRectangle.height) / 2;
                    labelRectangle.top = centerY - labelRectangle.height / 2;
                    angle = PI / 2;
                    break;
            }

            // The text is anchored at the rectangle's centre, the point the side-position offsets
            // were computed around.
            labelView._setTextLocation(labelRectangle.center);
            labelView._setTextAngle(angle);
            labelView._layout(render, labelRectangle, context);
        }
    }

}
