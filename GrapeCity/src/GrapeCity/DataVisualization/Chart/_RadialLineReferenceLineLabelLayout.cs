/*
 * Places the label of a reference line drawn radially, around the centre point (cx, cy) of a
 * cartesian group. layout measures the label and orders the line's two endpoints by their distance
 * from the centre. It then picks a placement direction from the quadrant of the outer point and
 * whether the label position is a top one. When the outer point lies too close to the centre for
 * the measured label, it switches to a centred placement instead. _locate then sets the
 * rectangle's left and top around an anchor point, and the label view is laid out in that
 * rectangle.
 */
using System;
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;
using Math = GrapeCity.DataVisualization.TypeScript.Math;
namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialLineReferenceLineLabelLayout : IReferenceLineLabelLayout
    {
        private readonly IOverlayLabelOption _labelOption; 
        private readonly IReferenceLineCartesianOverlayItemView _referenceLine;
    
        public _RadialLineReferenceLineLabelLayout(IReferenceLineCartesianOverlayItemView referenceLine) 
        {
            // The label position used by layout is read once here, from the overlay definition's
            // label option.
            this._labelOption = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this._referenceLine = referenceLine;
        }
    
        public void layout(IRender render, IRenderContext context) 
        {
            ICartesianGroupView cartesianGroupView = this._referenceLine._getCartesianGroupView();
            _ReferenceLineLabelView labelView = this._referenceLine._labelView();
            // The measured size is used for both the label rectangle and the short-distance check
            // further down.
            ISize size = labelView._measure(render, null).Size;
            IRectangle labelRect = new Rect(0, 0, size.width, size.height);
            OverlayLabelPosition position = this._labelOption.position;
    
            List<double> xs = this._referenceLine.XValues();
            List<double> ys = this._referenceLine.YValues();
            // Nothing is laid out if either value list is null or holds fewer than two points.
            if (xs != null && ys != null) 
            {
                if (xs.Count < 2 || ys.Count < 2) return;
                IPoint p1;
                IPoint p2;
                double deltaX;
                double deltaY;
                String dir = "";

                IAxisView axisView = cartesianGroupView._horizontalAxisView();
                double cx = cartesianGroupView._cx();
                double cy = cartesianGroupView._cy();
                // The axis maximum, mapped through the scale model, is taken as the radius and
                // used as the zoom factor.
                Nullable<double> r = axisView._scaleModel._value(axisView._scaleModel._maximum);
                double zoom = r.Value;

                // Compares squared distances from the centre, so p1 is the nearer point and p2 the
                // farther one. With centre (0,0) and points (3,4) and (1,1), 25 > 2, so p1 = (1,1)
                // and p2 = (3,4).
                if (Math.pow(Math.abs(xs[0] - cx), 2) + Math.pow(Math.abs(ys[0] - cy), 2) >
                Math.pow(Math.abs(ys[1] - cy), 2) + Math.pow(Math.abs(xs[1] - cx), 2))
                {
                    p1 = new Point(xs[1], ys[1]);
                    p2 = new Point(xs[0], ys[0]);
                }
                else
                {
                    p1 = new Point(xs[0], ys[0]);
                    p2 = new Point(xs[1], ys[1]);
                } 
    
                // These are the outer point's offsets from the centre as fractions of the radius.
                // For p2 = (3,4), centre (0,0) and zoom 10, they are 0.3 and 0.4.
                deltaX = Math.abs((p2.x - cx) / zoom);
                deltaY = Math.abs((p2.y - cy) / zoom);

                // Middle positions have no radial meaning here, so they are treated as TopCenter.
                if (position == OverlayLabelPosition.MiddleLeft || position == OverlayLabelPosition.MiddleRight ||
                position == OverlayLabelPosition.MiddleCenter) 
                {
                    position = OverlayLabelPosition.TopCenter;
                }
                bool top = position == OverlayLabelPosition.TopLeft || position == OverlayLabelPosition.TopCenter ||
                position == OverlayLabelPosition.TopRight;

                // Quadrants 1 and 3 place the label TopLeft or BottomRight, and quadrants 2 and 4
                // place it TopRight or BottomLeft. Quadrant 0 leaves dir empty, and _locate then
                // leaves the rectangle at (0,0) unless the next check sets dir.
                int directionID = this._direction(cx, cy, p2);
                if (directionID == 1 || directionID == 3) 
                {
                    dir = top ? "TopLeft" : "BottomRight";
                }
                else if (directionID == 2 || directionID == 4) 
                {
                    dir = top ? "TopRight" : "BottomLeft";
                }

                // zoom times deltaX is the outer point's horizontal distance from the centre. With
                // a label 40 wide, a distance of 15 is below 20, so the diagonal placement is
                // replaced.
                if (zoom * deltaX < size.width * 0.5 || zoom * deltaY < size.height) 
                {
                    // For TopRight or BottomCenter with a horizontal distance below the full label
                    // width, the label is centred on its anchor point. Otherwise it is centred
                    // above or below the anchor.
                    if ((position == OverlayLabelPosition.TopRight || position == OverlayLabelPosition.BottomCenter) &&
                    zoom * deltaX < size.width) 
                    {
                        dir = "CenterVertical";
                    }
                    else 
                    {
                        dir = top ? "Top" : "Bottom";
                    }
                }
    
                // Left positions anchor at the nearer point, centre positions at the midpoint of
                // the two points, and right positions at the farther point.
                if (position == OverlayLabelPosition.TopLeft || position == OverlayLabelPosition.BottomLeft) 
                {
                    this._locate(p1.x, p1.y, dir, labelRect, deltaX, deltaY);
                }
                else if (position == OverlayLabelPosition.TopCenter || position == OverlayLabelPosition.BottomCenter) 
                {
                    this._locate((p1.x + p2.x) / 2, (p1.y + p2.y) / 2, dir, labelRect, deltaX, deltaY);
                }
                else if (position == OverlayLabelPosition.TopRight || position == OverlayLabelPosition.BottomRight) 
                {
                    this._locate(p2.x, p2.y, dir, labelRect, deltaX, deltaY);
                }
                labelView._layout(render, labelRect, context);
            }
        }
    
    
    
        /// <summary>
        /// Returns the quadrant of p relative to the centre, with y growing downward: 1 is right
        /// and above, 2 left and above, 3 left and below, 4 right and below. It returns 0 when p
        /// lies on the horizontal or vertical line through the centre.
        /// </summary>
        private int _direction(double cx, double cy, IPoint p) 
        {
            if (p.x - cx > 0 && p.y - cy < 0) 
            {
                return 1;
            }
            else if (p.x - cx < 0 && p.y - cy < 0) 
            {
                return 2;
            }
            else if (p.x - cx < 0 && p.y - cy > 0) 
            {
                return 3;
            }
            else if (p.x - cx > 0 && p.y - cy > 0) 
            {
                return 4;
            }
            return 0;
        }
    
        private void _locate(double x, double y, String direction, IRectangle rect, double deltaX, double deltaY) 
        {
            double offset;
            Nullable<double> stro = this._referenceLine.getStrokeWidth();
            // The gap from the line is half the stroke width.
            offset = (double)stro.Value / 2;
            if (direction == "TopLeft") 
            {
                // In the diagonal cases the horizontal gap is scaled by deltaY and the vertical
                // gap by deltaX, so the label clears a slanted line by an amount that follows its
                // angle.
                rect.left = x - rect.width - deltaY * offset;
                rect.top = y - rect.height - deltaX * offset;
            }
            else if (direction == "TopRight") 
            {
                rect.left = x + deltaY * offset;
                rect.top = y - rect.height - deltaX * offset;
            }
            else if (direction == "BottomLeft") 
            {
                rect.left = x - rect.width - deltaY * offset;
                rect.top = y + deltaX * offset;
            }
            else if (direction == "BottomRight") 
            {
                rect.left = x + deltaY * offset;
                rect.top = y + deltaX * offset;
            }
            else if (direction == "Bottom") 
            {
                // Top and Bottom centre the label horizontally on x and keep it clear of the line
                // by the full half-stroke offset.
                rect.left = x - rect.width / 2;
                rect.top = y + offset;
            }
            else if (direction == "Top") 
            {
                rect.left = x - rect.width / 2;
                rect.top = y - rect.height - offset;
            }
            else if (direction == "CenterVertical") 
            {
                // The label is centred on the anchor point itself, over the line.
                rect.left = x - rect.width / 2;
                rect.top = y - rect.height / 2;
            }
        }
    }
}
