/*
 * Turns one bar point into a funnel segment and keeps that polygon as the point's geometry. During
 * layout it builds the polygon from the point's x and y domain values, the plot's top and bottom
 * bar widths and its neck height. It stores the polygon and copies the vertices into the base
 * view's coordinate lists and rectangle through _refresh. Shape, hit testing, drawing and adorner
 * locations all read that geometry, so layout must run before them. A point-level x or y offset,
 * when set, takes the place of the group's offset.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a funnel cartesian point view.
    /// </summary>
    public class _FunnelCartesianPointView :
        _BaseBarCartesianPointView,
        IFunnelCartesianPointView,
        IBarXyCartesianPointView,
        IBarCartesianPointView,
        ICartesianPointView,
        IPointView
    {
        /// <summary>
        /// Creates a new instance of the _FunnelCartesianPointView class.
        /// </summary>
        /// <param name="ownreView">The owning cartesian series view.</param>
        /// <param name="data">The cartesian point data model.</param>
        /// <param name="index">The position of this view in the parent container.</param>
        /// <param name="pointStyleBuilder">The builer for converting a point style option to a point style attribute.</param>
        public _FunnelCartesianPointView(ICartesianSeriesView ownreView, ICartesianPointDataModel data, int index, IPointStyleBuilder pointStyleBuilder) :
            base(ownreView, data, index, pointStyleBuilder)
        {
        }

        /// <summary>
        /// Returns the shape of this point.
        /// </summary>
        override public IShape _shape()
        {
            // Once layout has produced a polygon, the hit and outline shape follows the funnel
            // vertices; before that the ordinary base bar shape is used.
            if (this._funnelPolygon != null)
            {
                return new _PolygonShape(this._funnelPolygon.points);
            }
            return base._shape();
        }

        /// <summary>
        /// Holds the polygon that _layoutContent builds through _setFunnelPolygon; it stays null
        /// until then, and _shape, _draw, _drawBorders and _refresh each check for null.
        /// </summary>
        private _FunnelPolygon _funnelPolygon;

        /// <summary>
        /// Gets the funnel polygon of this point.
        /// </summary>
        public _FunnelPolygon _getFunnelPolygon()
        {
            return this._funnelPolygon;
        }

        public void _setFunnelPolygon(_FunnelPolygon value)
        {
            this._funnelPolygon = value;
        }

        /// <summary>
        /// Point-level x offset; when not null it is used instead of the group's x offset, and
        /// _getXOffset multiplies it by the funnel's pixel width.
        /// </summary>
        private double? _xOffset;
        public double? xOffset
        {
            get
            {
                return this._xOffset;
            }
            set
            {
                this._xOffset = value;
            }
        }

        /// <summary>
        /// Point-level y offset; when not null it is used instead of the group's y offset, and
        /// unlike the x offset it is added to the value coordinate unscaled.
        /// </summary>
        private double? _yOffset;
        public double? yOffset
        {
            get
            {
                return this._yOffset;
            }
            set
            {
                this._yOffset = value;
            }
        }

        /// <summary>
        /// Determines whether the specified point is in this shape.
        /// </summary>
        override public bool _contains(IPoint point)
        {
            // Tests against the polygon formed by the coordinate lists that _refresh copied from
            // the funnel polygon, so the slanted sides and the neck are respected rather than a
            // bounding rectangle.
            return _Util.IsPointInPolygon2(point, _getXs(), _getYs());
        }

        /// <summary>
        /// Renders this drawable.
        /// </summary>
        override public void _draw(IRender render, IRenderContext context)
        {
            // The base drawing always runs; the funnel outline below is drawn only when layout has
            // produced a polygon.
            base._draw(render, context);
            var shape = this._getFunnelPolygon();
            if (shape == null)
            {
                return;
            }
            // With no stroke width from any style, the polygon is drawn with whatever stroke
            // settings the render currently holds.
            var strokeWidth = this._getStrokeWidth(context);
            if (strokeWidth == null)
            {
                render.drawPolygon(this._getXs(), this._getYs(), null, null);
                return;
            }
            // When all four sides share one width, a single polygon outline is enough.
            if (strokeWidth.top == strokeWidth.right && strokeWidth.top == strokeWidth.bottom && strokeWidth.top == strokeWidth.left)
            {
                render.drawPolygon(this._getXs(), this._getYs(), null, null);
                return;
            }
            // For unequal side widths, the polygon is filled with stroke width 0, between
            // beginTransform and restoreTransform, so the outline comes only from the per-side
            // lines drawn by _drawBorders afterwards.
            render.beginTransform();
            render.strokeWidth = 0;
            render.drawPolygon(this._getXs(), this._getYs(), null, null);
            render.restoreTransform();
            this._drawBorders(render, shape, strokeWidth);
        }

        /// <summary>
        /// Gets stroke width of this funnel polygon.
        /// </summary>
        public IStrokeWidthOption _getStrokeWidth(IRenderContext context)
        {
            // Later sources override earlier ones: the base style, then, when the plot area has a
            // selection, the selected style followed by the API selected style for selected
            // points, or the unselected style for the rest, and finally the hover style. For
            // example, a hovered, selected point whose hover style sets a width uses that width
            // even if the API selected style also sets one.
            var strokeWidth = this._getStyleStrokeWidth();
            if (context.hasSelectionInPlotArea)
            {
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
        /// Adorners sit on the polygon's distinct vertices. Without a neck the polygon repeats
        /// rightTop and leftTop as its neck points, so its six vertices reduce to four locations.
        /// </summary>
        override protected List<IPoint> _createAdornerLocations()
        {
            var xs = this._getXs();
            var ys = this._getYs();
            // Taking the shorter length keeps the loop in range if the two coordinate lists ever
            // differ in size.
            var count = Math.Min(xs.Count, ys.Count);
            var locations = new List<IPoint>();
            for (var i = 0; i < count; i++)
            {
                var point = new Point(xs[i], ys[i]);
                if (!locations.some(location => location.x == point.x && location.y == point.y))
                {
                    locations.push(point);
                }
            }
            return locations;
        }

        /// <summary>
        /// Draws each side whose width is greater than 0 as separate lines with its own stroke
        /// width. The left and right sides run through the neck vertex as two segments; without a
        /// neck the neck equals the top corner, so the first segment has zero length.
        /// </summary>
        private void _drawBorders(IRender render, _FunnelPolygon polygon, IStrokeWidthOption strokeWidth)
        {
            var reversed = this._reversed();
            var isPositive = this._isPositive();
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
                // Picks which polygon edge the left width belongs to. Not swapped, not reversed
                // and positive gives reversed != isPositive true, so the left edge is drawn;
                // reversed and positive gives false, so the left width goes to the right edge
                // instead. Swapped axes invert the test.
                if (this._swapAxes() ? reversed == isPositive : reversed != isPositive)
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
            if (strokeWidth.right > 0)
            {
                render.strokeWidth = strokeWidth.right;
                // Same test as for the left width, with the edges exchanged, so the left and right
                // widths always land on opposite edges.
                if (this._swapAxes() ? reversed == isPositive : reversed != isPositive)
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

        /// <summary>
        /// Copies the polygon's vertices and bounding rectangle into the base view, so base-class
        /// code that uses the coordinates or rectangle sees the funnel; without a polygon it does
        /// nothing.
        /// </summary>
        public void _refresh()
        {
            var funnelPolygon = this._getFunnelPolygon();
            if (funnelPolygon == null)
            {
                return;
            }
            this._setXs(funnelPolygon.xs);
            this._setYs(funnelPolygon.ys);
            this._updateRectangle(funnelPolygon._rectangle());
        }

        /// <summary>
        /// The wider of the plot's bottom and top bar widths; layout falls back to it when the
        /// cluster width is missing or NaN.
        /// </summary>
        override protected double _getBarWidth()
        {
            var plotView = this._getPlotView() as IBarCartesianPlotView;
            return Math.Max(plotView._barBottom(), plotView._barTop());
        }

        override protected void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            var view = this;
            var xDomain = view._getXDomainValues(null);
            var yDomain = view._getYDomainValues();
            // A missing or NaN domain bound hides the point and stops layout before any polygon is
            // built or registered.
            if (xDomain._min == null || xDomain._max == null || yDomain._min == null || yDomain._max == null)
            {
                this._visible = false;
                return;
            }
            if (Functions.isNaN(xDomain._min) || Functions.isNaN(xDomain._max) || Functions.isNaN(yDomain._min) || Functions.isNaN(yDomain._max))
            {
                this._visible = false;
                return;
            }
            var xMin = _NativeExtension._toNonNullNumber(xDomain._min, 0);
            var xMax = _NativeExtension._toNonNullNumber(xDomain._max, 0);
            // The point is centred on its x domain; for example, bounds 2 and 4 give an x position
            // of 3.
            this._setXPos(xMin + (xMax - xMin) / 2);
            var groupView = this._getCartesianGroupView();
            var plotView = this._getPlotView() as IBarCartesianPlotView;
            var xAxisView = groupView._xAxisView();
            var yAxisView = groupView._yAxisView();
            var clusterWidth = plotView.__getClusterWidth(this._getCartesianSeriesView()._getCartesianSeriesDataModel());
            if (Functions.isNaN(clusterWidth) || clusterWidth == null)
            {
                clusterWidth = this._getBarWidth();
            }
            // The neck sits at a fraction of the y span measured from the minimum; for example,
            // min 0, max 100 and neck height 0.3 put it at 30.
            var neckValue = ((yDomain._max - yDomain._min) * plotView._neckHeight() + yDomain._min).Value;
            // Top and bottom widths are expressed relative to the cluster width and passed to
            // _getXDomainValues to get the x extent of each edge.
            var topScale = (plotView._barTop() / clusterWidth).Value;
            var bottomScale = (plotView._barBottom() / clusterWidth).Value;
            var topDomain = this._getXDomainValues(topScale);
            var bottomDomain = this._getXDomainValues(bottomScale);
            // When stacked, one funnel spans the whole stack, from the baseline to the extreme
            // stacked value (the maximum when the y domain increases). Each point's edges are cut
            // from it: edge widths between the neck and that extreme are interpolated linearly.
            // For example, top width 10, bottom width 4, baseline 0, stacked extreme 100 and neck
            // height 0.5 give a neck at 50 and a ratio of 0.06. A yMax of 75 then gives (25 × 0.06
            // × 2 + 4) / 10 = 0.7.
            if (groupView._isStack())
            {
                var baseLineValue = plotView._getBaseLineValue();
                var stackedValues = plotView._getStackedValueByPoint(this);
                var stackedValue = yDomain._max >= yDomain._min ? Math.max(stackedValues.toArray()) : Math.min(stackedValues.toArray());
                neckValue = (stackedValue - baseLineValue) * plotView._neckHeight() + baseLineValue;
                var topWidth = (topDomain._max ?? 0) - (topDomain._min ?? 0);
                var bottomWidth = (bottomDomain._max ?? 0) - (bottomDomain._min ?? 0);
                var ratio = (topWidth - bottomWidth) * 0.5 / (stackedValue - neckValue);
                var divisor = topWidth > bottomWidth ? topWidth : bottomWidth;
                var yMax = yDomain._max;
                if (Math.abs(yMax) > Math.abs(neckValue) && Math.abs(yMax) < Math.abs(stackedValue))
                {
                    topDomain = this._getXDomainValues(((yMax - neckValue) * ratio * 2 + bottomWidth) / divisor);
                }
                else if (Math.abs(yMax) <= Math.abs(neckValue))
                {
                    topDomain = this._getXDomainValues(bottomScale);
                }
                var yMin = yDomain._min;
                if (Math.abs(yMin) > Math.abs(neckValue) && Math.abs(yMin) < Math.abs(stackedValue))
                {
                    bottomDomain = this._getXDomainValues(((yMin - neckValue) * ratio * 2 + bottomWidth) / divisor);
                }
            }
            // Taking the min and max keeps left before right in domain value, whatever order
            // _getXDomainValues returns them in.
            var topLeft = xAxisView._scaleModel._value(Math.min(new double?[] { topDomain._max, topDomain._min })).Value;
            var topRight = xAxisView._scaleModel._value(Math.max(new double?[] { topDomain._max, topDomain._min })).Value;
            var bottomLeft = xAxisView._scaleModel._value(Math.min(new double?[] { bottomDomain._max, bottomDomain._min })).Value;
            var bottomRight = xAxisView._scaleModel._value(Math.max(new double?[] { bottomDomain._max, bottomDomain._min })).Value;
            var top = yAxisView._scaleModel._value(yDomain._max).Value;
            var bottom = yAxisView._scaleModel._value(yDomain._min).Value;
            var neck = yAxisView._scaleModel._value(neckValue).Value;
            // A neck exists only strictly inside the y range; at or beyond either end the segment
            // is a plain trapezoid.
            var hasNeck = neckValue > Math.min(new double?[] { yDomain._min, yDomain._max }) && neckValue < Math.max(new double?[] { yDomain._min, yDomain._max });

            // The x offset is scaled by the wider edge in pixels, so a fractional offset moves the
            // funnel relative to its own size.
            var width = plotView._barBottom() > plotView._barTop() ? bottomRight - bottomLeft : topRight - topLeft;
            var offsetX = this._getXOffset(groupView, width);
            var offsetY = this._getYOffset(groupView);
            // With swapped axes the value axis runs horizontally, so each vertex is transposed:
            // the value coordinate and y offset go to x, and the category coordinate and x offset
            // go to y.
            var leftTop = this._swapAxes() ? new Point(top + offsetY, topLeft + offsetX) : new Point(topLeft + offsetX, top + offsetY);
            var rightTop = this._swapAxes() ? new Point(top + offsetY, topRight + offsetX) : new Point(topRight + offsetX, top + offsetY);
            // The neck points use the bottom edge's x extent, so the sides slant from the top
            // width down to the neck and then run straight to the bottom.
            var leftNeck = this._swapAxes() ? new Point(neck + offsetY, bottomLeft + offsetX) : new Point(bottomLeft + offsetX, neck + offsetY);
            var rightNeck = this._swapAxes() ? new Point(neck + offsetY, bottomRight + offsetX) : new Point(bottomRight + offsetX, neck + offsetY);
            var leftBottom = this._swapAxes() ? new Point(bottom + offsetY, bottomLeft + offsetX) : new Point(bottomLeft + offsetX, bottom + offsetY);
            var rightBottom = this._swapAxes() ? new Point(bottom + offsetY, bottomRight + offsetX) : new Point(bottomRight + offsetX, bottom + offsetY);
            if (hasNeck)
            {
                this._setFunnelPolygon(new _FunnelPolygon(leftTop, rightTop, rightNeck, rightBottom, leftBottom, leftNeck));
            }
            else
            {
                // Without a neck the neck vertices repeat the top corners, keeping the six-vertex
                // layout that _drawBorders and the adorner code expect.
                this._setFunnelPolygon(new _FunnelPolygon(leftTop, rightTop, rightTop, rightBottom, leftBottom, leftTop));
            }

            // Must follow the polygon update, so that the coordinate lists, rectangle and hit
            // testing match the new geometry.
            this._refresh();
            // Registers this view with the plot view's visual views and marks it visible only
            // after the polygon is complete.
            var visualViews = groupView._getCartesianPlotView()._visualViews;
            visualViews.push(this);
            this._visible = true;
        }

        /// <summary>
        /// The point's own offset wins over the group's, and null or NaN becomes 0; the result is a
        /// fraction of the width, so 0.5 with a width of 40 shifts the funnel 20 pixels.
        /// </summary>
        protected double _getXOffset(ICartesianGroupView groupView, double width)
        {
            System.Nullable<double> xOffset = null;
            if (this.xOffset != null)
            {
                xOffset = this.xOffset.Value;
            }
            else
            {
                xOffset = groupView._getXOffset();
            }
            if (xOffset == null || Functions.isNaN(xOffset))
            {
                xOffset = 0;
            }
            return (double)xOffset.Value * width;
        }

        /// <summary>
        /// Same precedence and fallback to 0 as the x offset, but the value is returned without
        /// scaling.
        /// </summary>
        protected double _getYOffset(ICartesianGroupView groupView)
        {
            System.Nullable<double> yOffset = null;
            if (this.yOffset != null)
            {
                yOffset = this.yOffset.Value;
            }
            else
            {
                yOffset = groupView._getYOffset();
            }
            if (yOffset == null || Functions.isNaN(yOffset))
            {
                yOffset = 0;
            }
            return (double)yOffset.Value;
        }

        /// <summary>
        /// A new manager is built on each call, with a single rectangle-based attachment agent
        /// bound to this view.
        /// </summary>
        override public AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] {
                new _FunnelPointViewRectangleAttachmentAgent(this)
            });
        }

        /// <summary>
        /// Creates an instance of the _FunnelBarDataLabelView class.
        /// </summary>
        override public IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
        {
            // A data label view is created only when the point has a data label; otherwise null is
            // returned.
            var dataLabel = this._dataLabel();
            if (dataLabel != null)
            {
                return new _FunnelBarDataLabelView(this, dataLabel, option);
            }
            return null;
        }

        override public IShape _backgroundShape()
        {
            // The background shape is built on first request and cached in ___backgroundShape;
            // later calls return the cached shape while that field stays set.
            if (this.___backgroundShape == null)
            {
                this.___backgroundShape = this._buildCartesianBackgroundShape();
            }
            return this.___backgroundShape;
        }
    }
}
