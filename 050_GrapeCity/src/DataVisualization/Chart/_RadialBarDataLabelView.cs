/*
 * Places and draws the data label for one bar of a radial bar chart. When no rectangle is given,
 * _layoutContent measures the label and aims it at the middle angle of the bar's sweep. It turns
 * an Auto position into a concrete one via _calculateAutoTextPosition, then places the text with
 * _getInsideLabelRectangle or _getOutsideLabelRectangleByPoint. Layout stores _startPoint and
 * _endPoint for the connecting line. _renderConnectingLine draws the linePoints polyline instead
 * when that list holds at least two points.
 */
using System;
using System.Collections.Generic;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RadialBarDataLabelView : _RadialDataLabelView<IBarRadialCartesianPointView>
    {
        /// <summary>
        /// Polyline for the connecting line. With fewer than two points, _renderConnectingLine
        /// falls back to the base class's start/end line. The constructor starts it as an empty
        /// list.
        /// </summary>
        public List<IPoint> linePoints
        {
            get
            {
                return this._linePoints;
            }
            set
            {
                this._linePoints = value;
            }
        }

        /// <summary>
        /// Rotation applied to the label rectangles built by the inside and outside placement
        /// methods; it starts at 0.
        /// </summary>
        private double _rotateAngle;

        private List<IPoint> _linePoints;

        public _RadialBarDataLabelView(IBarRadialCartesianPointView pointView, IDataLabelContent content, GrapeCity.DataVisualization.Options.IPlotConfigTextOption option) : base(pointView, content, option)
        {
            this.linePoints = new List<IPoint>();
            this._rotateAngle = 0;
        }

        /// <summary>
        /// Returns 0 when either the connectingLine option or its strokeWidth is unset, so callers
        /// always get a usable number.
        /// </summary>
        public double getConnectingLineWidth()
        {
            var he = this.__option.connectingLine;
            if (he == null)
            {
                return 0;
            }
            if (he.strokeWidth == null)
            {
                return 0;
            }
            return he.strokeWidth.Value;
        }

        public double _getRotateAngle()
        {
            return this._rotateAngle;
        }

        /// <summary>
        /// A null argument makes value.Value throw InvalidOperationException, so callers must pass
        /// a real angle.
        /// </summary>
        public void _setRotateAngle(double? value)
        {
            this._rotateAngle = value.Value;
        }

        /// <summary>
        /// A position other than Auto is returned unchanged. For Auto, the bar's donut shape gives
        /// an outer radius, and a probe point is projected that far plus padding along the angle.
        /// Example: center (100,100), angle 0, outer radius 50, padding 5 gives the probe
        /// (155,100). _calculateTextAutoPositionBy then picks the position from that probe.
        /// </summary>
        private GrapeCity.DataVisualization.Options.TextPosition _calculateAutoTextPosition(GrapeCity.DataVisualization.Options.TextPosition textPosition, IPoint center, double angle, double radius, ISize labelSize, double? padding)
        {
            if (textPosition != GrapeCity.DataVisualization.Options.TextPosition.Auto)
            {
                return textPosition;
            }
            if (padding == null)
            {
                padding = 0;
            }
            var si = this._getPointView() as IBarRadialCartesianPointView;
            var hg = si._calculateDonutShapeInfo(si._getCenter().x, si._getCenter().y, si._getRadius(), si._getInnerRadius(), si._getStartAngle(), si._getSweep());
            var outerRadius = hg.radius;
            var x = center.x + Math.cos(angle) * (outerRadius + padding.Value);
            var y = center.y + Math.sin(angle) * (outerRadius + padding.Value);
            return this._calculateTextAutoPositionBy(x, y, center, radius, angle, labelSize);
        }

        /// <summary>
        /// Outside anchors at the point on radius along angle and keeps the label within the data
        /// label area. Center and Auto both put the label at half the radius, rotated by angle. For
        /// example, center (0,0), radius 80, angle 0 gives (40,0). Any other position throws
        /// AssertError.
        /// </summary>
        public _RectangleShape getDefaultLabelRectangle(GrapeCity.DataVisualization.Options.TextPosition textPosition, IPoint center, double angle, double radius, ISize labelSize)
        {
            switch (textPosition)
            {
                case GrapeCity.DataVisualization.Options.TextPosition.Outside:
                    return this._getOutsideLabelRectangleByPoint(new Point(center.x + Math.cos(angle) * radius, center.y + Math.sin(angle) * radius), center, labelSize, true);
                case GrapeCity.DataVisualization.Options.TextPosition.Inside:
                    return this._getInsideLabelRectangle(center, angle, radius, labelSize);
                case GrapeCity.DataVisualization.Options.TextPosition.Center:
                case GrapeCity.DataVisualization.Options.TextPosition.Auto:
                    var wr = radius / 2;
                    return new _RectangleShape(center.x + wr * Math.cos(angle), center.y + wr * Math.sin(angle), labelSize.width, labelSize.height, angle);
                default:
                    throw new AssertError(ErrorCode.UnexpectedValue, textPosition);
            }
        }

        /// <summary>
        /// Anchors at radius along angle, then moves the label back toward the center by half of
        /// its rotated bounding box on each axis where the anchor differs from the center. Example:
        /// center (0,0), angle 0, radius 100, bounding box 40x20 gives the anchor (100,0), which x
        /// &gt; cx moves to (80,0). On an axis where the anchor equals the center, no shift is
        /// applied.
        /// </summary>
        private _RectangleShape _getInsideLabelRectangle(IPoint center, double angle, double radius, ISize labelSize)
        {
            var sin = Math.sin(angle);
            var cos = Math.cos(angle);
            var sha = this._getRotateAngle();
            var width = labelSize.width;
            var height = labelSize.height;
            var cx = center.x;
            var cy = center.y;
            // Builds the label at the origin only to read the axis-aligned size of its rotated
            // bounds; the position is discarded.
            var initialRectangle = new _RectangleShape(0, 0, width, height, sha);
            var size = initialRectangle.getBoundRectangle().size;
            var halfWidth = size.width / 2;
            var halfHeight = size.height / 2;
            IPoint temporaryPoint = new Point(cx + cos * radius, cy + sin * radius);
            var temporaryX = temporaryPoint.x;
            var temporaryY = temporaryPoint.y;
            if (temporaryX > cx)
            {
                if (temporaryY > cy)
                {
                    return new _RectangleShape(temporaryX - halfWidth, temporaryY - halfHeight, width, height, sha);
                }
                else if (temporaryY < cy)
                {
                    return new _RectangleShape(temporaryX - halfWidth, temporaryY + halfHeight, width, height, sha);
                }
                return new _RectangleShape(temporaryX - halfWidth, temporaryY, width, height, sha);
            }
            else if (temporaryX < cx)
            {
                if (temporaryY > cy)
                {
                    return new _RectangleShape(temporaryX + halfWidth, temporaryY - halfHeight, width, height, sha);
                }
                else if (temporaryY < cy)
                {
                    return new _RectangleShape(temporaryX + halfWidth, temporaryY + halfHeight, width, height, sha);
                }
                return new _RectangleShape(temporaryX + halfWidth, temporaryY, width, height, sha);
            }
            if (temporaryY > cy)
            {
                return new _RectangleShape(temporaryX, temporaryY - halfHeight, width, height, sha);
            }
            else if (temporaryY < cy)
            {
                return new _RectangleShape(temporaryX, temporaryY + halfHeight, width, height, sha);
            }
            return new _RectangleShape(temporaryX, temporaryY, width, height, sha);
        }

        /// <summary>
        /// Pushes the label away from the center by half its rotated bounding box on each axis.
        /// With ensureInbound, it first clamps the anchor so a full bounding width or height beyond
        /// it stays inside the data labels rectangle. Example: right = 300, anchor x = 280,
        /// bounding width 40, anchor right of center. The anchor clamps to 260 and the label x is
        /// 260 + 20 = 280.
        /// </summary>
        public _RectangleShape _getOutsideLabelRectangleByPoint(IPoint endPosition, IPoint center, ISize labelSize, bool ensureInbound)
        {
            var plotRect = _getPointView()._getPlotView()._getLayoutView()._dataLabelsRectangle();
            var rotateAngle = this._getRotateAngle();
            var LabelWidth = labelSize.width;
            var LabelHeight = labelSize.height;
            var centerX = center.x;
            var centerY = center.y;
            var initialRect = new _RectangleShape(0, 0, LabelWidth, LabelHeight, rotateAngle);
            var boundingRect = initialRect.getBoundRectangle();
            var boundingRectSize = boundingRect.size;
            var boundingWidth = boundingRectSize.width;
            var boundingHeight = boundingRectSize.height;
            var halfW = boundingWidth / 2;
            var halfH = boundingHeight / 2;
            var x = endPosition.x;
            var y = endPosition.y;
            var right = plotRect.right;
            var left = plotRect.left;
            var top = plotRect.top;
            var bottom = plotRect.bottom;

            // When the anchor lies exactly on the center's x (or y below), the offset stays 0 and
            // no clamping is done on that axis.
            double offsetX = 0;
            if (x > centerX)
            {
                offsetX = halfW;
                if (ensureInbound && x + boundingWidth > right)
                {
                    x = right - boundingWidth;
                }
            }
            else if (x < centerX)
            {
                offsetX = -halfW;
                if (ensureInbound && x - boundingWidth < left)
                {
                    x = left + boundingWidth;
                }
            }

            double offsetY = 0;
            if (y > centerY)
            {
                offsetY = halfH;
                if (ensureInbound && y + boundingHeight > bottom)
                {
                    y = bottom - boundingHeight;
                }
            }
            else if (y < centerY)
            {
                offsetY = -halfH;
                if (ensureInbound && y - boundingHeight < top)
                {
                    y = top + boundingHeight;
                }
            }

            var result = new _RectangleShape(x + offsetX, y + offsetY, LabelWidth, LabelHeight, rotateAngle);
            // Writes the clamped anchor back into the caller's point, so a connecting line ending
            // there meets the moved label. Without ensureInbound, endPosition is left untouched.
            if (ensureInbound)
            {
                endPosition.x = x;
                endPosition.y = y;
            }
            return result;
        }

        /// <summary>
        /// Draws nothing when no connectingLine option is set. Two or more linePoints are drawn as
        /// one polyline in the connecting-line style, wrapped in a begin/restore transform pair.
        /// </summary>
        protected override void _renderConnectingLine(IRender render, IRenderContext context)
        {
            if (this.__option.connectingLine == null)
            {
                return;
            }
            var lp = this.linePoints;
            if (lp != null && lp.Count > 1)
            {
                render.beginTransform();
                this._applyConnectingLineStyle(render);

                // drawLines takes separate x and y coordinate arrays, so the points are split in
                // order.
                render.drawLines(TypeScript.ArrayExtension.map<double, IPoint>(lp, (p) => p.x), TypeScript.ArrayExtension.map<double, IPoint>(lp, (p) => p.y), null, null);
                render.restoreTransform();
            }
            else
            {
                base._renderConnectingLine(render, context);
            }
        }

        /// <summary>
        /// A supplied rectangle goes straight to the base layout. The rest computes placement from
        /// the bar's geometry alone.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            if (rectangle != null)
            {
                base._layoutContent(render, rectangle, context);
                return;
            }
            var point = this._getPointView() as IBarRadialCartesianPointView;
            var groupView = point._getCartesianSeriesView()._getCartesianGroupView();
            rectangle = point._rectangle();
            // Width is capped by maxWidth while height is unbounded, so long text wraps rather
            // than being cut.
            var size = this._measure(render, new Size(maxWidth, double.MaxValue))._size;
            double? padding = this.__option.offset;
            IPoint _outEndPoint = null;
            IPoint _outStartPoint = null;
            var tp = this._position();
            var center = point._getCenter();
            var startAngle = point._getStartAngle();
            var sweep = point._getSweep();
            // Labels aim at the middle of the bar's sweep. For example, start 0.5 rad with sweep 1
            // rad gives 1.0 rad.
            var angle = startAngle + sweep / 2;
            // Center places the text midway between inner and outer radius, rotated to the bar
            // angle. For example, inner radius 40 and outer radius 100 give 70. The line start and
            // end are then the same point.
            if (tp == GrapeCity.DataVisualization.Options.TextPosition.Center)
            {
                var centerRadius = point._getInnerRadius() + (point._getRadius() - point._getInnerRadius()) / 2;
                _outStartPoint = point._getPointCoordOnDonutShape(angle, centerRadius);
                _outEndPoint = _outStartPoint.clone();
                this._setTextLocation(new Point(_outEndPoint.x, _outEndPoint.y));
                this._setTextAngle(angle);
                this._textView()._layout(render, new Rect(_outEndPoint.x - size.width / 2, _outEndPoint.y - size.height / 2, size.width, size.height), context);
            }
            else
            {
                var radius = point._getRadius();
                _outStartPoint = point._getPointCoordOnDonutShape(angle, radius);
                // Auto is resolved against the radius from the vertical radial axis. Any result
                // other than Inside is laid out by the outside branch below.
                if (tp == GrapeCity.DataVisualization.Options.TextPosition.Auto)
                {
                    var calculatedRadius = this._calculateRadius(groupView._verticalAxisView() as IRadialAxisView, angle);
                    tp = this._calculateAutoTextPosition(tp, center, angle, calculatedRadius.Value, size, padding);
                }
                // Inside pulls the anchor inward by the offset; the outside branch pushes it
                // outward by the same amount.
                if (tp == GrapeCity.DataVisualization.Options.TextPosition.Inside)
                {
                    if (padding != null)
                    {
                        radius -= padding.Value;
                    }
                    _outEndPoint = point._getPointCoordOnDonutShape(angle, radius);
                    var insideLabelRect = this._getInsideLabelRectangle(center, angle, radius, size);
                    this._setTextAngle(insideLabelRect.angle);
                    this._setTextLocation(insideLabelRect.center);
                    this._textView()._layout(render, new Rect(insideLabelRect.center.x - size.width / 2, insideLabelRect.center.y - size.height / 2, size.width, size.height), context);
                }
                else
                {
                    if (padding != null)
                    {
                        radius += padding.Value;
                    }
                    _outEndPoint = point._getPointCoordOnDonutShape(angle, radius);
                    // Passing _outEndPoint lets clamping move it, which keeps the line end on the
                    // shifted label.
                    var outsideLabelRect = this._getOutsideLabelRectangleByPoint(_outEndPoint, center, size, true);
                    this._setTextAngle(outsideLabelRect.angle);
                    this._setTextLocation(outsideLabelRect.center);
                    this._textView()._layout(render, new Rect(outsideLabelRect.center.x - size.width / 2, outsideLabelRect.center.y - size.height / 2, size.width, size.height), context);
                }
            }
            // The line starts from the middle of the bar's band when the line position is Center.
            // Otherwise it starts at the outer edge, or at the band middle when the text itself is
            // centered.
            if (this._linePosition() == GrapeCity.DataVisualization.Options.LinePosition.Center)
            {
                var centerRadius = point._getInnerRadius() + (point._getRadius() - point._getInnerRadius()) / 2;
                this._startPoint = point._getPointCoordOnDonutShape(angle, centerRadius);
            }
            else
            {
                this._startPoint = _outStartPoint;
            }
            // The end point is the label-side end. For outside labels it may already have been
            // moved by the in-bounds clamp.
            this._endPoint = _outEndPoint;
        }
    }
}
