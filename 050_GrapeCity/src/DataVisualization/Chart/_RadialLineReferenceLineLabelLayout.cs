/*
 * Places the label of a reference line that runs outward from the cartesian group's centre (cx,
 * cy). layout measures the label, orders the line's two end points so p1 is the one nearer the
 * centre, and derives stretch factors from the far point's offset divided by n, the horizontal
 * axis scale value at its maximum. It then chooses a placement keyword from the configured
 * position, the quadrant of the far point and the available room. _layoutInside moves the measured
 * rectangle to that keyword's anchor, and the label view is laid out in the moved rectangle.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
   public  class _RadialLineReferenceLineLabelLayout : IReferenceLineLabelLayout
    {
        /// <summary>
        /// Both fields are set once in the constructor and only read during layout.
        /// </summary>
        readonly GrapeCity.DataVisualization.Options.IOverlayLabelOption _labelOption = null;
        readonly IReferenceLineCartesianOverlayItemView _referenceLine = null;
        public _RadialLineReferenceLineLabelLayout(IReferenceLineCartesianOverlayItemView referenceLine)
        {
            var label = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this._labelOption = label;
            this._referenceLine = referenceLine;
        }

        public void layout(IRender render, IRenderContext context)
        {
            var referenceLine = this._referenceLine;
            var cg = referenceLine._getCartesianGroupView();
            var labelView = referenceLine._labelView();
            // The label is measured before placement, and r starts at the origin with that size;
            // later steps change only its left and top.
            var measureSize = labelView._measure(render, null)._size;

            IRectangle r = new Rect(0, 0, measureSize.width, measureSize.height);

            var position = this._labelOption.position;
            var xs = referenceLine._xs();
            var ys = referenceLine._ys();
            // With fewer than two coordinates on either axis, the method returns before
            // labelView._layout is called, so the label is not laid out.
            if (xs == null || ys == null || xs.Count < 2 || ys.Count < 2)
            {
                return;
            }
            double x1, y1, x2, y2;

            var ahAxis = cg._horizontalAxisView();
            var cx = cg._cx();
            var cy = cg._cy();

            var avPlotSize = ahAxis._scaleModel._value(ahAxis._scaleModel._maximum);
            var n = (double)avPlotSize;

            var p1 = new Point(0, 0);
            var p2 = new Point(0, 0);

            // Squared distances are enough because they are only compared with each other. For
            // example, with the centre at (0,0) and points (10,0) and (30,0), m_1=100 and m_2=900,
            // so p1=(10,0) and p2=(30,0). On a tie, the original order is kept.
            var m_1 = TypeScript.Math.pow(TypeScript.Math.abs(ys[0] - cy), 2) + TypeScript.Math.pow(TypeScript.Math.abs(xs[0] - cx), 2);
            var m_2 = TypeScript.Math.pow(TypeScript.Math.abs(ys[1] - cy), 2) + TypeScript.Math.pow(TypeScript.Math.abs(xs[1] - cx), 2);

            if (m_1 <= m_2)
            {
                p1.x = xs[0]; p1.y = ys[0];
                p2.x = xs[1]; p2.y = ys[1];
            }
            else
            {
                p1.x = xs[1]; p1.y = ys[1];
                p2.x = xs[0]; p2.y = ys[0];
            }

            x1 = p1.x;
            y1 = p1.y;
            x2 = p2.x;
            y2 = p2.y;

            // Each stretch is the far point's distance from the centre along one axis as a
            // fraction of n. For example, if x2-cx=50 and n=100, then stretchX=0.5 and n*stretchX
            // is back to 50 pixels.
            var stretchX = TypeScript.Math.abs((x2 - cx) / n);
            var stretchY = TypeScript.Math.abs((y2 - cy) / n);


            var label_position = "";
            // Middle positions are treated as TopCenter, so the label always sits on one side of
            // the line.
            if (position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.MiddleLeft ||
               position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.MiddleRight ||
               position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.MiddleCenter)
            {
                position = GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopCenter;
            }

            var isTop = position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopLeft ||
                position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopCenter ||
                position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopRight;

            // Quadrants 1 and 3 map to TopLeft or BottomRight, and quadrants 2 and 4 map to
            // TopRight or BottomLeft. When the quadrant is 0, label_position stays empty unless
            // the room check below replaces it.
            switch (this._getQuadrant(cx, cy, p2))
            {
                case 1:
                case 3:
                    label_position = isTop ? "TopLeft" : "BottomRight";
                    break;
                case 2:
                case 4:
                    label_position = isTop ? "TopRight" : "BottomLeft";
                    break;
            }

            // Not enough room beside the line: place the label above, below or across it.
            if (n * stretchX < measureSize.width * 0.5 || n * stretchY < measureSize.height)
            {
                // For example, with n=100, stretchX=0.2 and a label 60 wide, n*stretchX=20 is
                // under 30, so the room check triggers. For TopRight or BottomCenter, 20<60 then
                // selects CenterVertical; every other position gets Top or Bottom.
                if ((position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopRight ||
                    position == GrapeCity.DataVisualization.Options.OverlayLabelPosition.BottomCenter) &&
                    n * stretchX < measureSize.width)
                {
                    label_position = "CenterVertical";
                }
                else
                {
                    label_position = isTop ? "Top" : "Bottom";
                }
            }

            // Left positions anchor at p1, the end nearer the centre; centre positions anchor at
            // the midpoint; right positions anchor at p2. Any other position leaves r at the
            // origin.
            switch (position)
            {
                case GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopLeft:
                case GrapeCity.DataVisualization.Options.OverlayLabelPosition.BottomLeft:
                    this._layoutInside(x1, y1, label_position, r, stretchX, stretchY);
                    break;
                case GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopCenter:
                case GrapeCity.DataVisualization.Options.OverlayLabelPosition.BottomCenter:
                    this._layoutInside((p1.x + p2.x) / 2, (p1.y + p2.y) / 2, label_position, r, stretchX, stretchY);
                    break;
                case GrapeCity.DataVisualization.Options.OverlayLabelPosition.TopRight:
                case GrapeCity.DataVisualization.Options.OverlayLabelPosition.BottomRight:
                    this._layoutInside(x2, y2, label_position, r, stretchX, stretchY);
                    break;
            }

            labelView._layout(render, r, context);
        }

        /// <summary>
        /// Compares the point with the centre: quadrant 1 has X&gt;Cx and Y&lt;Cy, 2 has X&lt;Cx
        /// and Y&lt;Cy, 3 has X&lt;Cx and Y&gt;Cy, and 4 has X&gt;Cx and Y&gt;Cy. A point lying on
        /// either line through the centre returns 0.
        /// </summary>
        private int _getQuadrant(double Cx, double Cy, IPoint point)
        {
            var X = point.x;
            var Y = point.y;
            if (Y - Cy < 0 && X - Cx > 0) return 1;
            if (Y - Cy < 0 && X - Cx < 0) return 2;
            if (Y - Cy > 0 && X - Cx < 0) return 3;
            if (Y - Cy > 0 && X - Cx > 0) return 4;
            return 0;
        }



        /// <summary>
        /// Corner keywords push the box off the anchor by half the stroke width, scaling the
        /// horizontal offset by stretchY and the vertical offset by stretchX. For example, with
        /// stroke 4 and stretchY 0.8, TopLeft puts the box's right edge 1.6 left of x. Top and
        /// Bottom centre the box horizontally, and CenterVertical centres it on the point. An
        /// unmatched keyword, such as an empty one, leaves r unchanged.
        /// </summary>
        private void _layoutInside(double x, double y, string position, IRectangle r, double stretchX, double stretchY)
        {
            var strokewidth = (double)(this._referenceLine.getStrokeWidth() / 2);
            switch (position)
            {
                case "TopLeft":
                    r.left = x - r.width - stretchY * strokewidth;
                    r.top = y - r.height - stretchX * strokewidth;
                    return;
                case "BottomRight":
                    r.left = x + stretchY * strokewidth;
                    r.top = y + stretchX * strokewidth;
                    return;
                case "TopRight":
                    r.left = x + stretchY * strokewidth;
                    r.top = y - r.height - stretchX * strokewidth;
                    return;
                case "BottomLeft":
                    r.left = x - r.width - stretchY * strokewidth;
                    r.top = y + stretchX * strokewidth;
                    return;
                case "Top":
                    r.left = x - r.width / 2;
                    r.top = y - r.height - strokewidth;
                    return;
                case "Bottom":
                    r.left = x - r.width / 2;
                    r.top = y + strokewidth;
                    return;
                case "CenterVertical":
                    r.left = x - r.width / 2;
                    r.top = y - r.height / 2;
                    return;
            }
        }

    }
}
