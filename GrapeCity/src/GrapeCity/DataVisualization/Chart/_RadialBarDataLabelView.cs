/*
 * Lays out and draws the data label of one bar in a radial (polar) cartesian chart. Layout takes
 * the angle at the middle of the bar's sweep and picks Center, Inside or Outside placement,
 * resolving Auto by probing a point just past the donut's outer edge. It then builds a label
 * rectangle turned by the stored rotate angle, lays out the text view on its center, and stores
 * start and end points for the connecting line. Drawing the connecting line uses linePoints when
 * they hold at least two points, otherwise the base line. The rotate angle must be set before
 * layout, since every label rectangle built here uses it.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialBarDataLabelView : _RadialDataLabelView<IBarRadialCartesianPointView>
    {
        /// <summary>
        /// Rotation passed to every label rectangle built by the inside and outside helpers; starts
        /// at 0 and changes only through _setRotateAngle.
        /// </summary>
        private double _rotateAngle;
        /// <summary>
        /// Polyline for the connecting line; with fewer than two points, _renderConnectingLine
        /// falls back to the base line between _startPoint and _endPoint.
        /// </summary>
        private List<IPoint> _linePoints;

        public _RadialBarDataLabelView(IBarRadialCartesianPointView pointView, IDataLabelContent content, IPlotConfigTextOption option)
            : base(pointView, content, option)
        {
            // Starts empty, so the base connecting line is drawn until a caller fills in two or
            // more points.
            this.linePoints = new List<IPoint>();
            this._rotateAngle = 0;
        }

        public List<IPoint> linePoints
        {
            get { return this._linePoints; }
            set { this._linePoints = value; }
        }

        /// <summary>
        /// Returns 0 both when the option has no connectingLine and when the line has no
        /// strokeWidth, so callers can add the result to sizes without null checks.
        /// </summary>
        public double getConnectingLineWidth()
        {
            var connectingLine = this.__option.connectingLine;
            if (connectingLine == null)
            {
                return 0;
            }

            if (connectingLine.strokeWidth == null)
            {
                return 0;
            }

            return connectingLine.strokeWidth.Value;
        }

        public double _getRotateAngle()
        {
            return this._rotateAngle;
        }

        public void _setRotateAngle(double? value)
        {
            // A null argument throws InvalidOperationException from Nullable.Value, and the stored
            // angle is left unchanged.
            this._rotateAngle = value.Value;
        }

        /// <summary>
        /// Non-Auto positions pass through unchanged. For Auto, a probe point is placed at the
        /// donut's outer radius plus the offset along the angle, and the base
        /// _calculateTextAutoPositionBy decides from that point, the axis radius and the label
        /// size. Example: center (100,100), angle 0, donut radius 80, offset 10 gives the probe
        /// (190,100).
        /// </summary>
        private TextPosition _resolveAutoTextPosition(TextPosition textPosition, IPoint center, double angle, double radius, ISize labelSize, double? offset)
        {
            if (textPosition != TextPosition.Auto)
            {
                return textPosition;
            }

            if (!offset.HasValue)
            {
                // A missing offset counts as 0, so the probe sits exactly on the donut's outer
                // edge.
                offset = 0;
            }

            var barRadialPointView = this._getPointView() as IBarRadialCartesianPointView;
            var donutOuterRadius = barRadialPointView._calculateDonutShapeInfo(
                barRadialPointView._getCenter().x,
                barRadialPointView._getCenter().y,
                barRadialPointView._getRadius(),
                barRadialPointView._getInnerRadius(),
                barRadialPointView._getStartAngle(),
                barRadialPointView._getSweep()
            ).radius;

            var xPosition = center.x + Math.cos(angle) * (donutOuterRadius + offset.Value);
            var yPosition = center.y + Math.sin(angle) * (donutOuterRadius + offset.Value);
            return this._calculateTextAutoPositionBy(xPosition, yPosition, center, radius, angle, labelSize);
        }

        /// <summary>
        /// Inside uses the inside helper. Outside projects a point at the radius and uses the
        /// outside helper with clamping, but that point is a fresh local, so the clamped
        /// coordinates only affect the returned rectangle. Any other value throws AssertError.
        /// </summary>
        public _RectangleShape getDefaultLabelRectangle(TextPosition textPosition, IPoint center, double angle, double radius, ISize labelSize)
        {
            switch (textPosition)
            {
                case TextPosition.Inside:
                    return this._getInsideLabelRectangle(center, angle, radius, labelSize);

                case TextPosition.Outside:
                {
                    var point = new Point(center.x + Math.cos(angle) * radius, center.y + Math.sin(angle) * radius);
                    return this._getOutsideLabelRectangleByPoint(point, center, labelSize, true);
                }

                case TextPosition.Auto:
                case TextPosition.Center:
                    break;
                default:
                    throw new AssertError(ErrorCode.UnexpectedValue, textPosition);
            }

            // Auto and Center both land here: the label sits at half the radius and is turned by
            // the bar's angle itself, not by the stored rotate angle. Example: center (100,100),
            // angle 0, radius 80 gives (140,100).
            var labelCenterRadius = radius / 2;
            return new _RectangleShape(
                center.x + labelCenterRadius * Math.cos(angle),
                center.y + labelCenterRadius * Math.sin(angle),
                labelSize.width,
                labelSize.height,
                angle
            );
        }

        /// <summary>
        /// Projects the point at the radius along the angle, then shifts it back toward the center
        /// by half the rotated label's bounding width and height. This keeps the label inside the
        /// bar's outer edge. Example: center (0,0), angle π/4, radius 100 gives about (70.7,70.7);
        /// a 40x20 label with no rotation is moved to about (50.7,60.7).
        /// </summary>
        private _RectangleShape _getInsideLabelRectangle(IPoint center, double angle, double radius, ISize labelSize)
        {
            var sin = Math.sin(angle);
            var cos = Math.cos(angle);
            var rotateAngle = this._getRotateAngle();
            var width = labelSize.width;
            var height = labelSize.height;
            // The shift uses the bounding size of the turned label, so a label rotated by 90°
            // moves by half its height along x rather than half its width.
            var bound = new _RectangleShape(0, 0, width, height, rotateAngle).getBoundRectangle().size;
            var halfWidth = bound.width / 2;
            var halfHeight = bound.height / 2;

            IPoint point = new Point(center.x + cos * radius, center.y + sin * radius);
            var x = point.x;
            var y = point.y;

            // The horizontal and vertical shifts are chosen separately. A coordinate that exactly
            // equals the center's gets no shift on that axis; for example, angle 0 gives y equal
            // to center.y.
            if (x > center.x)
            {
                if (y > center.y)
                {
                    return new _RectangleShape(x - halfWidth, y - halfHeight, width, height, rotateAngle);
                }
                if (y < center.y)
                {
                    return new _RectangleShape(x - halfWidth, y + halfHeight, width, height, rotateAngle);
                }
                return new _RectangleShape(x - halfWidth, y, width, height, rotateAngle);
            }

            if (x < center.x)
            {
                if (y > center.y)
                {
                    return new _RectangleShape(x + halfWidth, y - halfHeight, width, height, rotateAngle);
                }
                if (y < center.y)
                {
                    return new _RectangleShape(x + halfWidth, y + halfHeight, width, height, rotateAngle);
                }
                return new _RectangleShape(x + halfWidth, y, width, height, rotateAngle);
            }

            if (y > center.y)
            {
                return new _RectangleShape(x, y - halfHeight, width, height, rotateAngle);
            }
            if (y < center.y)
            {
                return new _RectangleShape(x, y + halfHeight, width, height, rotateAngle);
            }
            return new _RectangleShape(x, y, width, height, rotateAngle);
        }

        /// <summary>
        /// Mirror of the inside helper: the label is pushed away from the center by half its
        /// bounding size on each axis. With ensureInbound, the anchor is first pulled back so the
        /// bounding box stays inside the layout view's data-label rectangle. The adjusted anchor is
        /// also written into endPosition, so the caller's point changes.
        /// </summary>
        public _RectangleShape _getOutsideLabelRectangleByPoint(IPoint endPosition, IPoint center, ISize labelSize, bool ensureInbound)
        {
            var rectangle = this._getPointView()._getPlotView()._getLayoutView()._dataLabelsRectangle();
            var rotateAngle = this._getRotateAngle();
            var width = labelSize.width;
            var height = labelSize.height;
            var centerX = center.x;
            var centerY = center.y;
            var labelRect = new _RectangleShape(0, 0, width, height, rotateAngle);
            var bound = labelRect.getBoundRectangle().size;
            var boundWidth = bound.width;
            var boundHeight = bound.height;
            var halfWidth = boundWidth / 2;
            var halfHeight = boundHeight / 2;
            var x = endPosition.x;
            var y = endPosition.y;
            var right = rectangle.right;
            var left = rectangle.left;
            var top = rectangle.top;
            var bottom = rectangle.bottom;

            if (x > centerX)
            {
                // Example: right edge 300, x 280, bounding width 40 gives x = 260, and the
                // rectangle is placed at x 280, so its bounding box ends at 300.
                if (ensureInbound && x + boundWidth > right)
                {
                    x = right - boundWidth;
                }

                if (y > centerY)
                {
                    if (ensureInbound && y + boundHeight > bottom)
                    {
                        y = bottom - boundHeight;
                    }
                    labelRect = new _RectangleShape(x + halfWidth, y + halfHeight, width, height, rotateAngle);
                }
                else if (y < centerY)
                {
                    if (ensureInbound && y - boundHeight < top)
                    {
                        y = top + boundHeight;
                    }
                    labelRect = new _RectangleShape(x + halfWidth, y - halfHeight, width, height, rotateAngle);
                }
                else
                {
                    labelRect = new _RectangleShape(x + halfWidth, y, width, height, rotateAngle);
                }
            }
            else if (x < centerX)
            {
                // On the left side the check and the move use the full bounding width, while the
                // rectangle is placed at x minus half the width.
                if (ensureInbound && x - boundWidth < left)
                {
                    x = left + boundWidth;
                }

                if (y > centerY)
                {
                    if (ensureInbound && y + boundHeight > bottom)
                    {
                        y = bottom - boundHeight;
                    }
                    labelRect = new _RectangleShape(x - halfWidth, y + halfHeight, width, height, rotateAngle);
                }
                else if (y < centerY)
                {
                    if (ensureInbound && y - boundHeight < top)
                    {
                        y = top + boundHeight;
                    }
                    labelRect = new _RectangleShape(x - halfWidth, y - halfHeight, width, height, rotateAngle);
                }
                else
                {
                    labelRect = new _RectangleShape(x - halfWidth, y, width, height, rotateAngle);
                }
            }
            else
            {
                if (y > centerY)
                {
                    if (ensureInbound && y + boundHeight > bottom)
                    {
                        y = bottom - boundHeight;
                    }
                    labelRect = new _RectangleShape(x, y + halfHeight, width, height, rotateAngle);
                }
                else if (y < centerY)
                {
                    if (ensureInbound && y - boundHeight < top)
                    {
                        y = top + boundHeight;
                    }
                    labelRect = new _RectangleShape(x, y - halfHeight, width, height, rotateAngle);
                }
                else
                {
                    labelRect = new _RectangleShape(x, y, width, height, rotateAngle);
                }
            }

            // Writing back makes the connecting line end where the label actually sits after
            // clamping; without it the line would end at the unclamped point.
            if (ensureInbound)
            {
                endPosition.x = x;
                endPosition.y = y;
            }

            return labelRect;
        }

        /// <summary>
        /// Draws nothing when no connectingLine option exists, even if linePoints are set.
        /// </summary>
        protected override void _renderConnectingLine(IRender render, IRenderContext context)
        {
            if (this.__option.connectingLine == null)
            {
                return;
            }

            var points = this.linePoints;
            if (points == null || points.Count <= 1)
            {
                base._renderConnectingLine(render, context);
                return;
            }

            // The style is applied between beginTransform and restoreTransform, so the line style
            // does not carry over to later drawing.
            render.beginTransform();
            this._applyConnectingLineStyle(render);
            // linePoints are split into separate x and y arrays in the same order, giving one
            // polyline through every point.
            render.drawLines(
                ArrayExtension.map<double, IPoint>(points, p => p.x),
                ArrayExtension.map<double, IPoint>(points, p => p.y),
                null,
                null
            );
            render.restoreTransform();
        }

        /// <summary>
        /// A non-null rectangle uses the base layout. A null one places the label from the bar's
        /// own geometry and also sets _startPoint and _endPoint for the connecting line.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (rectangle != null)
            {
                base._layoutContent(render, rectangle, context);
                return;
            }

            var barRadialPointView = this._getPointView() as IBarRadialCartesianPointView;
            var groupView = barRadialPointView._getCartesianSeriesView()._getCartesianGroupView();
            rectangle = barRadialPointView._rectangle();
            // Measured with the label's maxWidth and unbounded height, so only the width limit can
            // wrap the text.
            var labelSize = this._measure(render, new Size(this.maxWidth, double.MaxValue)).Size;
            double? offset = this.__option.offset;
            IPoint startPoint = null;
            IPoint endPoint = null;
            var textPosition = this._position();
            var center = barRadialPointView._getCenter();
            // Middle of the bar's sweep; example: start 0.5 rad and sweep 1 rad give 1.0 rad.
            var angle = barRadialPointView._getStartAngle() + barRadialPointView._getSweep() / 2;

            // Center ignores the offset. The label sits midway between the inner and outer radius
            // (inner 40, outer 80 gives 60), and start and end are the same point, so the line has
            // no length.
            if (textPosition == TextPosition.Center)
            {
                var middleRadius = barRadialPointView._getInnerRadius() + (barRadialPointView._getRadius() - barRadialPointView._getInnerRadius()) / 2;
                startPoint = barRadialPointView._getPointCoordOnDonutShape(angle, middleRadius);
                endPoint = startPoint.clone();
                this._setTextLocation(new Point(endPoint.x, endPoint.y));
                this._setTextAngle(angle);
                // The text view gets a rectangle of exactly the measured label size, centered on
                // the chosen point.
                this._textView()._layout(render, new Rect(endPoint.x - labelSize.width / 2, endPoint.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
            }
            else
            {
                var radius = barRadialPointView._getRadius();
                startPoint = barRadialPointView._getPointCoordOnDonutShape(angle, radius);

                if (textPosition == TextPosition.Auto)
                {
                    // Auto is resolved against the vertical radial axis radius at this angle
                    // before the Inside/Outside branch, so Auto never reaches the branch below
                    // unresolved.
                    var axisRadius = this._calculateRadius(groupView._verticalAxisView() as IRadialAxisView, angle);
                    textPosition = this._resolveAutoTextPosition(textPosition, center, angle, axisRadius.Value, labelSize, offset);
                }

                if (textPosition == TextPosition.Inside)
                {
                    // For Inside, the offset moves the anchor toward the center, and both the end
                    // point and the rectangle use the reduced radius.
                    if (offset.HasValue)
                    {
                        radius -= offset.Value;
                    }
                    endPoint = barRadialPointView._getPointCoordOnDonutShape(angle, radius);
                    var insideRect = this._getInsideLabelRectangle(center, angle, radius, labelSize);
                    this._setTextAngle(insideRect.angle);
                    this._setTextLocation(insideRect.center);
                    this._textView()._layout(render, new Rect(insideRect.center.x - labelSize.width / 2, insideRect.center.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
                else
                {
                    // Every position other than Inside ends up here, including an Auto that
                    // resolved to something else. Here the offset moves the anchor outward.
                    if (offset.HasValue)
                    {
                        radius += offset.Value;
                    }
                    endPoint = barRadialPointView._getPointCoordOnDonutShape(angle, radius);
                    // This call clamps endPoint in place, so the stored end point follows the
                    // label when it is pulled back inside the data-label rectangle.
                    var outsideRect = this._getOutsideLabelRectangleByPoint(endPoint, center, labelSize, true);
                    this._setTextAngle(outsideRect.angle);
                    this._setTextLocation(outsideRect.center);
                    this._textView()._layout(render, new Rect(outsideRect.center.x - labelSize.width / 2, outsideRect.center.y - labelSize.height / 2, labelSize.width, labelSize.height), context);
                }
            }

            // With LinePosition.Center the line starts at the bar's middle radius instead of at
            // the point found above. The end is always the label's end point.
            if (this._linePosition() == LinePosition.Center)
            {
                var lineRadius = barRadialPointView._getInnerRadius() + (barRadialPointView._getRadius() - barRadialPointView._getInnerRadius()) / 2;
                this._startPoint = barRadialPointView._getPointCoordOnDonutShape(angle, lineRadius);
            }
            else
            {
                this._startPoint = startPoint;
            }

            this._endPoint = endPoint;
        }
    }
}
