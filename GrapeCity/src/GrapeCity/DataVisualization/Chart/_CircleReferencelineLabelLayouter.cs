/*
 * Places the label of a circular reference line relative to the plot's center. layout reads the
 * configured position, stroke width and radius, measures the label, computes its rectangle and
 * rotation angle, then lays the label view out in that rectangle. Top positions sit outside the
 * circle, either above it or beside its left or right edge. Bottom positions sit inside the ring,
 * below the stroke.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CircleReferencelineLabelLayouter : IReferenceLineLabelLayout
    {
        private readonly IOverlayLabelOption labelDefinition;
        private readonly ICircleReferenceLineCartesianOverlayItemView referenceLine;

        public _CircleReferencelineLabelLayouter(ICircleReferenceLineCartesianOverlayItemView referenceLine)
        {
            // The label option is fetched once here, while layout reads its position on every
            // call.
            labelDefinition = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this.referenceLine = referenceLine;
        }

        public void layout(IRender render, IRenderContext context)
        {
            _layoutCircleLabel(render, this.referenceLine._labelView(), this.labelDefinition.position, (double)this.referenceLine.getStrokeWidth(), this.referenceLine._getRadius(), context);
        }

        private void _layoutCircleLabel(IRender render, _ReferenceLineLabelView labelView, OverlayLabelPosition position, double strokeWidth, double radius, IRenderContext context)
        {
            // Stays 0 for TopCenter and BottomCenter, so only those two positions render
            // horizontal text.
            double textAngle = default(double);
            var labelMeasure = labelView._measure(render, null);
            IRectangle labelRect = new Rect(0, 0, labelMeasure.Size.width, labelMeasure.Size.height);
            // The circle is taken to be centered on the plot's center, not on any point of the
            // reference line itself.
            var plotView = this.referenceLine._getCartesianGroupView()._getCartesianPlotView();
            var plotCx = plotView._cx();
            var plotCy = plotView.GetCenterY();
            // The middle positions have no placement of their own and are drawn as TopCenter.
            if (position == OverlayLabelPosition.MiddleCenter ||
                position == OverlayLabelPosition.MiddleRight ||
                position == OverlayLabelPosition.MiddleLeft)
            {
                position = OverlayLabelPosition.TopCenter;
            }

            switch (position)
            {
                case OverlayLabelPosition.TopLeft:
                    // The rect keeps its unrotated size, and the (width - height)/2 term puts its
                    // center where the turned text belongs. For example, with width 40 and height
                    // 10 the center lands at cx - r - sw/2 - 5, half the rotated width outside the
                    // stroke.
                    labelRect.left = plotCx - radius - strokeWidth / 2 - labelRect.width + (labelRect.width - labelRect.height) / 2;
                    labelRect.top = plotCy - labelRect.height / 2;
                    textAngle = Math.PI * 3 / 2;
                    break;
                case OverlayLabelPosition.TopCenter:
                    labelRect.left = plotCx - labelRect.width / 2;
                    // The label's bottom edge touches the outer edge of the stroke at the top of
                    // the circle.
                    labelRect.top = plotCy - radius - labelRect.height - strokeWidth / 2;
                    break;
                case OverlayLabelPosition.TopRight:
                    labelRect.left = plotCx + radius + strokeWidth / 2 - (labelRect.width - labelRect.height) / 2;
                    labelRect.top = plotCy - labelRect.height / 2;
                    textAngle = Math.PI / 2;
                    break;
                case OverlayLabelPosition.BottomLeft:
                    // The center works out to cx - r + sw + height/2, so the label sits just
                    // inside the left side of the ring.
                    labelRect.left = plotCx - radius + strokeWidth - (labelRect.width - labelRect.height) / 2;
                    labelRect.top = plotCy - labelRect.height / 2;
                    textAngle = Math.PI * 3 / 2;
                    break;
                case OverlayLabelPosition.BottomCenter:
                    labelRect.left = plotCx - labelRect.width / 2;
                    // The label's top edge sits one stroke width below the circle's top, inside
                    // the ring.
                    labelRect.top = plotCy - radius + strokeWidth;
                    break;
                case OverlayLabelPosition.BottomRight:
                    labelRect.left = plotCx + radius - labelRect.width - strokeWidth + (labelRect.width - labelRect.height) / 2;
                    labelRect.top = plotCy - labelRect.height / 2;
                    textAngle = Math.PI / 2;
                    break;
            }

            // The text is anchored at the rect center, which is the point the rotation angle is
            // applied around.
            labelView._setTextLocation(labelRect.center);
            labelView._setTextAngle(textAngle);
            labelView._layout(render, labelRect, context);
        }
    }
}
