/*
 * Lays out and draws one funnel-shaped point in a bar-style cartesian plot. During layout,
 * _layoutContent turns the point's x and y domain values into six pixel corners (top, neck and
 * bottom on each side) and stores them as a _FunnelPolygon. _refresh then copies the polygon's
 * coordinates into the view's xs, ys and rectangle. Once a polygon is set, _shape, _contains,
 * _draw and the adorner locations all work from those coordinates instead of the base bar
 * rectangle. Per-point x and y offsets, when set, take the place of the group view's offsets.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Reuses the bar point view's plumbing but replaces the rectangle with a polygon built in
    /// _layoutContent.
    /// </summary>
    public class _FunnelCartesianPointView : _BaseBarCartesianPointView, IFunnelCartesianPointView
    {
        /// <summary>
        /// Stays null until _layoutContent sets it; while null, the shape and drawing fall back to
        /// the base bar behaviour.
        /// </summary>
        private _FunnelPolygon funnelPolygon;
        /// <summary>
        /// Per-point override read by _getXOffset; when null, the group view's offset is used
        /// instead.
        /// </summary>
        private double? xOffsetValue;
        private double? yOffsetValue;
        public _FunnelCartesianPointView(ICartesianSeriesView ownreView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) : base(ownreView, data, index, pointStyleBuilder)
        {
        }

        public override IShape _shape()
        {
            if (this.funnelPolygon != null)
            { // 如果设置了多边形, 优先使用多边形形状
                return new _PolygonShape(this.funnelPolygon.points);
            }
            else
            {
                // Reached before any layout has set a polygon.
                return base._shape();
            }
        }

        public _FunnelPolygon _getFunnelPolygon() { return this.funnelPolygon; }

        public void _setFunnelPolygon(_FunnelPolygon value) { this.funnelPolygon = value; }

        public double? xOffset { get => this.xOffsetValue; set => this.xOffsetValue = value; }
        public double? yOffset { get => this.yOffsetValue; set => this.yOffsetValue = value; }

        /// <summary>
        /// After _refresh, xs and ys hold the funnel polygon's corners, so hit testing follows the
        /// slanted sides rather than a bounding box.
        /// </summary>
        public override bool _contains(IPoint point)
        {
            return _Util.IsPointInPolygon2(point, this._getXs(), this._getYs());
        }

        /// <summary>
        /// The base bar drawing runs first, and the funnel outline is painted over it only when a
        /// polygon exists.
        /// </summary>
        public override void _draw(IRender render, IRenderContext context)
        {
            base._draw(render, context);
            var polygon = this._getFunnelPolygon();
            if (polygon != null)
            {
                var strokeWidth = this._getStrokeWidth(context);
                // Uneven widths, such as top 2, right 2, bottom 2 and left 0, take the per-side
                // path. Equal widths, or a null width option, draw the polygon with whatever
                // stroke width the render already has.
                if (strokeWidth != null && (strokeWidth.top != strokeWidth.right || strokeWidth.top != strokeWidth.bottom || strokeWidth.top != strokeWidth.left))
                {
                    // Stroke width is zeroed inside a begin/restore transform pair so the polygon
                    // is filled without an outline. _drawBorders then strokes each side with its
                    // own width.
                    render.beginTransform();
                    render.strokeWidth = 0;
                    render.drawPolygon(this._getXs(), this._getYs(), null, null);
                    render.restoreTransform();
                    this._drawBorders(render, polygon, strokeWidth);
                }
                else
                {
                    render.drawPolygon(this._getXs(), this._getYs(), null, null);
                }
            }
        }

        /// <summary>
        /// Resolves the stroke width by precedence, from lowest to highest: the normal style; then,
        /// when the plot area has a selection, the selected style followed by the API-selected
        /// style for selected points, or the unselected style for the others; then the hover style.
        /// The result can be null if none of them supplies a value.
        /// </summary>
        public GrapeCity.DataVisualization.Options.IStrokeWidthOption _getStrokeWidth(IRenderContext context)
        {
            var strokeWidth = this._getStyleStrokeWidth();
            if (context.hasSelectionInPlotArea)
            { // 存在区域选择
                if (this._isSelected())
                {
                    var selectedStrokeWidth = this._getSelectedStyleStrokeWidth();
                    if (selectedStrokeWidth != null)
                    {
                        strokeWidth = selectedStrokeWidth;
                    }

                    var apiSelectedStyle = context.apiSelectedStyle;
                    if (apiSelectedStyle != null && apiSelectedStyle.strokeWidth != null)
                    {
                        strokeWidth = apiSelectedStyle.strokeWidth;
                    }
                }
                else
                {
                    var unselectedStrokeWidth = this._getUnselectedStyleStrokeWidth();
                    if (unselectedStrokeWidth != null)
                    {
                        strokeWidth = unselectedStrokeWidth;
                    }
                }
            }

            if (this._isHover() && this._getDefinition()._plotConfigOption.hoverStyle.strokeWidth != null)
            {
                strokeWidth = this._getDefinition()._plotConfigOption.hoverStyle.strokeWidth;
            }

            return strokeWidth;
        }

        /// <summary>
        /// Pairs xs and ys by index and keeps each distinct point once. This matters because a
        /// polygon without a neck repeats rightTop and leftTop, so its six corners collapse to four
        /// adorner positions.
        /// </summary>
        protected override List<IPoint> _createAdornerLocations()
        {
            var xs = this._getXs();
            var ys = this._getYs();
            var count = (int)Math.a(xs.Count, ys.Count);
            var locations = new List<IPoint>();

            for (var index = 0; index < count; index++)
            {
                IPoint location = new Point(ArrayExtension.get(xs, index), ArrayExtension.get(ys, index));
                // The duplicate check is a linear scan that uses exact coordinate equality.
                if (!ArrayExtension.some(locations, p => p.x == location.x && p.y == location.y))
                {
                    ArrayExtension.push(locations, new IPoint[] { location });
                }
            }

            return locations;
        }

        /// <summary>
        /// The top edge runs from leftTop to rightTop and the bottom edge from leftBottom to
        /// rightBottom. Each side is stroked as two segments through its neck point. Any width that
        /// is zero or negative skips that edge.
        /// </summary>
        private void _drawBorders(IRender render, _FunnelPolygon polygon, GrapeCity.DataVisualization.Options.IStrokeWidthOption strokeWidth)
        {
            var reversed = this._reversed();
            var positive = this._isPositive();
            if (polygon == null || strokeWidth == null)
            {
                return;
            }

            if (strokeWidth.top > 0)
            {
                render.strokeWidth = strokeWidth.top;
                render.drawLine(polygon.leftTop.x, polygon.leftTop.y, polygon.rightTop.x, polygon.rightTop.y, null, null);
            }

            if (strokeWidth.bottom > 0)
            {
                render.strokeWidth = strokeWidth.bottom;
                render.drawLine(polygon.leftBottom.x, polygon.leftBottom.y, polygon.rightBottom.x, polygon.rightBottom.y, null, null);
            }

            if (strokeWidth.left > 0)
            {
                render.strokeWidth = strokeWidth.left;
                // The geometric side that receives the "left" width depends on axis swapping and
                // on whether reversed differs from positive. For example, with no swap, reversed
                // false and positive true, the left chain is drawn. With the same flags but
                // swapped axes, the right chain is drawn.
                if (this._swapAxes())
                {
                    if (reversed != positive)
                    {
                        render.drawLine(polygon.rightTop.x, polygon.rightTop.y, polygon.rightNeck.x, polygon.rightNeck.y, null, null);
                        render.drawLine(polygon.rightNeck.x, polygon.rightNeck.y, polygon.rightBottom.x, polygon.rightBottom.y, null, null);
                    }
                    else
                    {
                        render.drawLine(polygon.leftTop.x, polygon.leftTop.y, polygon.leftNeck.x, polygon.leftNeck.y, null, null);
                        render.drawLine(polygon.leftNeck.x, polygon.leftNeck.y, polygon.leftBottom.x, polygon.leftBottom.y, null, null);
                    }
                }
                else
                {
                    if (reversed != positive)
                    {
                        render.drawLine(polygon.leftTop.x, polygon.leftTop.y, polygon.leftNeck.x, polygon.leftNeck.y, null, null);
                        render.drawLine(polygon.leftNeck.x, polygon.leftNeck.y, polygon.leftBottom.x, polygon.leftBottom.y, null, null);
                    }
                    else
                    {
                        render.drawLine(polygon.rightTop.x, polygon.rightTop.y, polygon.rightNeck.x, polygon.rightNeck.y, null, null);
                        render.drawLine(polygon.rightNeck.x, polygon.rightNeck.y, polygon.rightBottom.x, polygon.rightBottom.y, null, null);
                    }
                }
            }

            // This mirrors the left-width branch, so the right width always lands on the side the
            // left width did not use.
            if (strokeWidth.right > 0)
            {
                render.strokeWidth = strokeWidth.right;
                if (this._swapAxes())
                {
                    if (reversed != positive)
                    {
                        render.drawLine(polygon.leftTop.x, polygon.leftTop.y, polygon.leftNeck.x, polygon.leftNeck.y, null, null);
                        render.drawLine(polygon.leftNeck.x, polygon.leftNeck.y, polygon.leftBottom.x, polygon.leftBottom.y, null, null);
                    }
                    else
                    {
                        render.drawLine(polygon.rightTop.x, polygon.rightTop.y, polygon.rightNeck.x, polygon.rightNeck.y, null, null);
                        render.drawLine(polygon.rightNeck.x, polygon.rightNeck.y, polygon.rightBottom.x, polygon.rightBottom.y, null, null);
                    }
                }
                else
                {
                    if (reversed != positive)
                    {
                        render.drawLine(polygon.rightTop.x, polygon.rightTop.y, polygon.rightNeck.x, polygon.rightNeck.y, null, null);
                        render.drawLine(polygon.rightNeck.x, polygon.rightNeck.y, polygon.rightBottom.x, polygon.rightBottom.y, null, null);
                    }
                    else
                    {
                        render.drawLine(polygon.leftTop.x, polygon.leftTop.y, polygon.leftNeck.x, polygon.leftNeck.y, null, null);
                        render.drawLine(polygon.leftNeck.x, polygon.leftNeck.y, polygon.leftBottom.x, polygon.leftBottom.y, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing until a polygon exists. Otherwise it syncs xs, ys and the rectangle to the
        /// polygon so hit testing and adorners match the drawn shape.
        /// </summary>
        public void _refresh()
        {
            if (this._getFunnelPolygon() != null)
            {
                this._setXs(this._getFunnelPolygon().xs);
                this._setYs(this._getFunnelPolygon().ys);
                this._updateRectangle(this._getFunnelPolygon()._rectangle());
            }
        }

        /// <summary>
        /// Used as the fallback cluster width when the plot view cannot supply one.
        /// </summary>
        protected override double _getBarWidth()
        {
            var barView = this._getPlotView() as IBarCartesianPlotView;
            return Math.b(barView._barBottom(), barView._barTop());
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            var xDomain = this._getXDomainValues(null);
            var yDomain = this._getYDomainValues();

            // If any domain bound is missing or NaN, the point is hidden and no polygon is built
            // during this pass.
            if (!xDomain._min.HasValue || !xDomain._max.HasValue || !yDomain._min.HasValue || !yDomain._max.HasValue
                || Functions.isNaN(xDomain._min) || Functions.isNaN(xDomain._max) || Functions.isNaN(yDomain._min) || Functions.isNaN(yDomain._max))
            {
                this._visible = false;
                return;
            }

            var xMin = _NativeExtension._toNonNullNumber(xDomain._min, 0d);
            var xMax = _NativeExtension._toNonNullNumber(xDomain._max, 0d);
            // The x position is the middle of the x domain; for example, a domain of 2 to 4 gives
            // 3.
            this._setXPos(xMin + (xMax - xMin) / 2);
            var groupView = this._getCartesianGroupView();
            var barView = this._getPlotView() as IBarCartesianPlotView;
            var xAxisView = groupView._xAxisView();
            var yAxisView = groupView._yAxisView();
            var clusterWidth = barView.__getClusterWidth(this._getCartesianSeriesView()._getCartesianSeriesDataModel());

            if (Functions.isNaN(clusterWidth) || !clusterWidth.HasValue)
            { clusterWidth = this._getBarWidth(); }

            // The neck sits at the neckHeight fraction of the y span above its minimum. With y
            // from 10 to 30 and a neckHeight of 0.25, the neck is at 15.
            var neckValue = ((yDomain._max - yDomain._min) * barView._neckHeight() + yDomain._min).Value;
            // The top and bottom bar sizes are expressed as fractions of the cluster width.
            // _getXDomainValues then turns each fraction into an x span for that edge.
            var topRatio = (barView._barTop() / clusterWidth).Value;
            var bottomRatio = (barView._barBottom() / clusterWidth).Value;
            var topDomain = this._getXDomainValues(topRatio);
            var bottomDomain = this._getXDomainValues(bottomRatio);

            // In stacked mode, the neck is measured from the base line toward the largest stacked
            // value, or toward the smallest when the y domain runs downward. The slope is half the
            // width difference per value unit between the neck and that extreme, and it re-derives
            // the top width of a segment cut inside the slanted band.
            if (groupView._isStack())
            {
                var baseLine = barView._getBaseLineValue();
                var stackedValues = barView._getStackedValueByPoint(this);
                var extremeValue = yDomain._max >= yDomain._min
                    ? Math.max(ArrayExtension.toArray(stackedValues))
                    : Math.min(ArrayExtension.toArray(stackedValues));
                neckValue = (extremeValue - baseLine) * barView._neckHeight() + baseLine;
                var topWidth = (topDomain._max ?? 0d) - (topDomain._min ?? 0d);
                var bottomWidth = (bottomDomain._max ?? 0d) - (bottomDomain._min ?? 0d);
                var slope = (topWidth - bottomWidth) * 0.5 / (extremeValue - neckValue);
                var widest = topWidth > bottomWidth ? topWidth : bottomWidth;

                var edgeValue = yDomain._max;
                // Worked example: bottomWidth 2, topWidth 6, extreme 100 and neck 50 give a slope
                // of 0.04. An edge at 75 gives a ratio of (25 × 0.04 × 2 + 2) / 6 ≈ 0.667. A top
                // edge at or inside the neck's magnitude uses the narrow bottom ratio instead.
                if (Math.abs(edgeValue) > Math.abs(new double?(neckValue)) && Math.abs(edgeValue) < Math.abs(new double?(extremeValue)))
                {
                    topDomain = this._getXDomainValues(((edgeValue - neckValue) * slope * 2 + bottomWidth) / widest);
                }
                else if (Math.abs(edgeValue) <= Math.abs(new double?(neckValue)))
                {
                    topDomain = this._getXDomainValues(bottomRatio);
                }

                // The bottom edge is narrowed only when it falls inside the slanted band.
                // Otherwise it keeps the bottom-ratio span.
                edgeValue = yDomain._min;
                if (Math.abs(edgeValue) > Math.abs(new double?(neckValue)) && Math.abs(edgeValue) < Math.abs(new double?(extremeValue)))
                {
                    bottomDomain = this._getXDomainValues(((edgeValue - neckValue) * slope * 2 + bottomWidth) / widest);
                }
            }

            // Taking the min and max of each span means the "left" value is always the smaller
            // domain value before scaling to pixels.
            var topLeft = xAxisView._scaleModel._value(Math.min(new double?[] { topDomain._max, topDomain._min })).Value;
            var topRight = xAxisView._scaleModel._value(Math.max(new double?[] { topDomain._max, topDomain._min })).Value;
            var bottomLeft = xAxisView._scaleModel._value(Math.min(new double?[] { bottomDomain._max, bottomDomain._min })).Value;
            var bottomRight = xAxisView._scaleModel._value(Math.max(new double?[] { bottomDomain._max, bottomDomain._min })).Value;
            // The neck reuses the bottom x positions, so the part from the neck to the bottom
            // keeps the bottom width.
            var neckLeft = bottomLeft;
            var neckRight = bottomRight;
            var topY = yAxisView._scaleModel._value(yDomain._max).Value;
            var bottomY = yAxisView._scaleModel._value(yDomain._min).Value;
            var neckY = yAxisView._scaleModel._value(neckValue).Value;

            // A neck exists only strictly inside the y span. Otherwise the polygon repeats the top
            // corners in place of the neck points, which gives a plain four-cornered shape.
            var hasNeck = neckValue > Math.min(new double?[] { yDomain._min, yDomain._max })
                && neckValue < Math.max(new double?[] { yDomain._min, yDomain._max });

            // The x offset scales with the span of whichever edge has the larger bar setting:
            // bottom when barBottom is greater, top otherwise.
            var width = barView._barBottom() > barView._barTop() ? bottomRight - bottomLeft : topRight - topLeft;
            var offsetX = this._getXOffset(groupView, width);
            var offsetY = this._getYOffset(groupView);

            // With swapped axes, the value-axis pixel goes into x and the category pixel into y.
            // The offsets stay tied to their axes, so offsetY is added to the value coordinate.
            var leftTop = this._swapAxes() ? new Point(topY + offsetY, topLeft + offsetX) : new Point(topLeft + offsetX, topY + offsetY);
            var rightTop = this._swapAxes() ? new Point(topY + offsetY, topRight + offsetX) : new Point(topRight + offsetX, topY + offsetY);
            var leftNeck = this._swapAxes() ? new Point(neckY + offsetY, neckLeft + offsetX) : new Point(neckLeft + offsetX, neckY + offsetY);
            var rightNeck = this._swapAxes() ? new Point(neckY + offsetY, neckRight + offsetX) : new Point(neckRight + offsetX, neckY + offsetY);
            var leftBottom = this._swapAxes() ? new Point(bottomY + offsetY, bottomLeft + offsetX) : new Point(bottomLeft + offsetX, bottomY + offsetY);
            var rightBottom = this._swapAxes() ? new Point(bottomY + offsetY, bottomRight + offsetX) : new Point(bottomRight + offsetX, bottomY + offsetY);

            // Corners are listed in perimeter order (top, right side through the neck, bottom,
            // left side through the neck), which the polygon drawing and hit testing rely on.
            var polygon = hasNeck
                ? new _FunnelPolygon(leftTop, rightTop, rightNeck, rightBottom, leftBottom, leftNeck)
                : new _FunnelPolygon(leftTop, rightTop, rightTop, rightBottom, leftBottom, leftTop);
            this._setFunnelPolygon(polygon);

            // _refresh must follow the polygon assignment so xs, ys and the rectangle reflect the
            // new corners before the view is registered with the plot's visual views and marked
            // visible.
            this._refresh();
            ArrayExtension.push(groupView._getCartesianPlotView()._visualViews, new IView[] { this });
            this._visible = true;
        }

        /// <summary>
        /// The per-point xOffset wins over the group's offset, and null or NaN becomes 0. The
        /// result is a fraction of the width: 0.1 × 40 gives 4.
        /// </summary>
        protected double _getXOffset(ICartesianGroupView groupView, double width)
        {
            double? offset = null;

            if (this.xOffset != null)
            {
                offset = this.xOffset;
            }
            else
            {
                offset = groupView._getXOffset();
            }

            if (offset == null || Functions.isNaN(offset))
            {
                offset = 0;
            }

            return (double)offset * width;
        }

        /// <summary>
        /// Follows the same precedence as _getXOffset, but the value is returned as is, without
        /// scaling.
        /// </summary>
        protected double _getYOffset(ICartesianGroupView groupView)
        {
            double? offset = null;

            if (this.yOffset != null)
            {
                offset = this.yOffset;
            }
            else
            {
                offset = groupView._getYOffset();
            }

            if (offset == null || Functions.isNaN(offset))
            {
                offset = 0;
            }

            return (double)offset;
        }

        /// <summary>
        /// Each call builds a new manager holding a single funnel rectangle attachment agent.
        /// </summary>
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] { new _FunnelPointViewRectangleAttachmentAgent(this) });
        }

        /// <summary>
        /// Returns null when the point has no data label, so no label view is created.
        /// </summary>
        public override IDataLabelView _createDataLabelView(GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
        {
            var dataLabel = this._dataLabel();

            if (dataLabel != null)
            {
                return new _FunnelBarDataLabelView(this, dataLabel, option);
            }

            return null;
        }

        public override IShape _backgroundShape()
        {
            // The background shape is built on the first call and the cached value is returned on
            // later calls.
            if (this.___backgroundShape == null)
            {
                this.___backgroundShape = this._buildCartesianBackgroundShape();
            }

            return this.___backgroundShape;
        }
    }
}
