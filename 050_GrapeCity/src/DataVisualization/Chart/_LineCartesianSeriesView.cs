/*
 * Lays out, draws and hit-tests a cartesian line series. Each layout pass first runs the base
 * layout, then splits the viewport point views into runs of connected points and stores each run,
 * with its computed coordinates, as a series segment. Drawing, containment tests, hit testing,
 * shape export and segment lookup all rebuild line segments and polyline shapes from those stored
 * runs, using the shape builder that the current lineAspect selects. Drawing itself is handed to a
 * displayable pipeline built around this view. Until the first layout the segment list is the
 * empty one from the constructor, so drawing and the geometry queries find nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// @internal
    /// @~english
    /// @brief Object which represents a cartesian line series view.
    public class _LineCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ISymbolCartesianPointView>, ILineCartesianSeriesView
    {
        /// <summary>
        /// Runs of connected point views from the latest layout; the whole list is replaced on
        /// every layout and read by drawing and by every geometry query.
        /// </summary>
        private List<ISeriesSegment> m__SeriesSegments;
        /// <summary>
        /// Splits one run of symbol points into line segments, each with its own style and optional
        /// neighbour points; rendering and shape building both use it.
        /// </summary>
        private readonly ILineSegmentsBuilder<ISymbolPoint, ILineSegment> m__LineSegmentsBuilder;
        /// <summary>
        /// Pipeline created over this view alone; it is returned from queryInterface and flushed in
        /// _drawView.
        /// </summary>
        private readonly DisplayablePipeLine m__DisplayablePipeLine;

        /// <summary>
        /// Per-view override of the line aspect; null means the plot configuration's value is used.
        /// </summary>
        private LineAspect? _lineAspect;

        /// <summary>
        /// Effective aspect: the explicit value if one was set, otherwise the plot configuration's
        /// lineAspect. Setting it only stores the value, and shapes pick it up the next time they
        /// are built.
        /// </summary>
        public LineAspect lineAspect
        {
            get
            {
                return (this._lineAspect != null ? this._lineAspect.Value : this._getDefinition()._plotConfigOption.lineAspect);
            }
            set
            {
                this._lineAspect = value;
            }
        }

        /// <summary>
        /// Returns the view's own pipeline for the "IDisplayablePipeLine" name, so callers can
        /// reach its drawing; every other name is resolved by the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
            {
                return this.m__DisplayablePipeLine;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Applies series-wide styling once (default style, series color, data point style, no
        /// fill). Then, for every line segment of every run, it draws between beginTransform and
        /// restoreTransform, laying the segment's own stroke settings over the series ones.
        /// </summary>
        public void _renderSeriesSegments(IRender render, IRenderContext context, List<ISeriesSegment> seriesLines)
        {
            _StyleUtility._applyStyle(render, this._defaultStyle());
            this._applyColor(render);
            this._applyDataPointStyle(render, context);
            // With fill set to none, both open lines and closed polygons drawn below get no fill
            // from this setting.
            render.fill = _CssColor._none();

            seriesLines.forEach(seriesLine => {
                var segs = this.m__LineSegmentsBuilder._buildLineSegments(seriesLine._pointViews, this.lineAspect);
                // Same aspect the segments were just built with, so segmenting and shape building
                // agree.
                var lineAspect = this.lineAspect;
                for (var segIndex = 0; segIndex < segs.Count; segIndex++)
                {
                    var seg = segs[segIndex];
                    var shape = this.m___BuildShape(lineAspect, seg);
                    render.beginTransform();
                    this.m___OverwriteDefaultPointSymbolStyle(render, seg._style);
                    this._applyDataPointStyleContext(render, context);
                    // Null points are discarded, and a segment needs at least two remaining points
                    // to be drawn at all.
                    var shapePoints = _ShapeUtil._getShapePoints(shape).filter(p => p != null);
                    if (shapePoints.Count > 1)
                    {
                        var xs = shapePoints.map(p => p.x);
                        var ys = shapePoints.map(p => p.y);
                        // If the first and last points are equal, as when a closed radial series
                        // repeats its first point at the end, the shape is drawn as a polygon;
                        // otherwise it is drawn as an open line.
                        if (shapePoints[0].equalsWith(shapePoints[shapePoints.Count - 1]))
                        {
                            render.drawPolygon(xs, ys, null, null);
                        }
                        else
                        {
                            render.drawLines(xs, ys, null, null);
                        }
                    }
                    render.restoreTransform();
                }
            });
        }

        /// <summary>
        /// Builds, without any styling, the same shapes the renderer draws, flattened in run order
        /// and then segment order. Every caller triggers a fresh rebuild, so the cost grows with
        /// the point count on each query.
        /// </summary>
        private List<IPolylineShape> m___BuildPolylines(List<ISeriesSegment> shapeSegments, LineAspect lineAspect)
        {
            var shapes = new List<IPolylineShape>();
            for (var shapIndex = 0; shapIndex < shapeSegments.Count; shapIndex++)
            {
                var segs = this.m__LineSegmentsBuilder._buildLineSegments(shapeSegments[shapIndex]._pointViews, lineAspect);
                for (var segIndex = 0; segIndex < segs.Count; segIndex++)
                {
                    var shape = this.m___BuildShape(lineAspect, segs[segIndex]);
                    shapes.push(shape);
                }
            }
            return shapes;
        }

        /// <summary>
        /// Converts the segment's symbol points to pixel points, dropping invalid ones, then picks
        /// the shape builder from the aspect.
        /// </summary>
        private IPolylineShape m___BuildShape(LineAspect lineAspect, ILineSegment seg)
        {
            var points = this.m___ToPoints(seg._symbolPoints);
            switch (lineAspect)
            {
                case LineAspect.Line:
                    return new _PolylineShape(points);
                case LineAspect.Spline:
                    {
                        // The points just outside the segment are passed to the curve builder when
                        // they exist; a side with no neighbour, or an invalid one, passes null.
                        IPoint prePoint = null;
                        IPoint nextPoint = null;
                        if (seg._prePoint != null)
                        {
                            prePoint = this.m___ToPoint(seg._prePoint._getX(), seg._prePoint._getY());
                        }
                        if (seg._nextPoint != null)
                        {
                            nextPoint = this.m___ToPoint(seg._nextPoint._getX(), seg._nextPoint._getY());
                        }
                        return _SplineLineShapeBuilder._defaultBuilder._buildSplineLineShape(points, prePoint, nextPoint);
                    }
                case LineAspect.BezierCurve:
                    {
                        IPoint prePoint = null;
                        IPoint nextPoint = null;
                        if (seg._prePoint != null)
                        {
                            prePoint = this.m___ToPoint(seg._prePoint._getX(), seg._prePoint._getY());
                        }
                        if (seg._nextPoint != null)
                        {
                            nextPoint = this.m___ToPoint(seg._nextPoint._getX(), seg._nextPoint._getY());
                        }
                        return _BezierLineShapeBuilder._defaultBuilder._buildBezierLineShape(points, prePoint, nextPoint);
                    }
                // Step aspects and any unlisted value share this branch. The first symbol point
                // chooses the builder: a radial point gives the radial step builder with that
                // point's center, otherwise the plain step builder is used. Both builders are told
                // whether the axes are swapped. This relies on the segment holding at least one
                // symbol point.
                case LineAspect.Step:
                default:
                    {
                        var isConnected = this.m___isConnected(seg._symbolPoints[0]);
                        var swap = this._swapAxes();
                        if (isConnected)
                        {
                            var radialPoint = seg._symbolPoints[0] as IRadialSymbolPoint;
                            return _RadialStepLineShapeBuilder._defaultBuilder._buildStepLineShape(points, lineAspect, swap, radialPoint._radialCenterX, radialPoint._radialCenterY);
                        }
                        else
                        {
                            return _StepLineShapeBuilder._defaultBuilder._buildStepLineShape(points, lineAspect, swap);
                        }
                    }
            }
        }

        /// <summary>
        /// Yields a point only when both coordinates are present and not NaN, so incomplete data
        /// never reaches the shape builders.
        /// </summary>
        private IPoint m___ToPoint(double? x, double? y)
        {
            if (Functions.isNaN(x) || Functions.isNaN(y))
            {
                return null;
            }
            else
            {
                if (x.HasValue && y.HasValue)
                {
                    return new Point(x.Value, y.Value);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only a radial symbol point counts as connected; this selects the radial step builder.
        /// </summary>
        private bool m___isConnected(ISymbolPoint point)
        {
            if (point is IRadialSymbolPoint)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps input order and skips rejected points. For example, three symbol points whose
        /// middle y is NaN give two points, which are then joined directly.
        /// </summary>
        private List<IPoint> m___ToPoints(List<ISymbolPoint> symbolPoints)
        {
            var points = new List<IPoint>();
            symbolPoints.forEach(symbolPoint =>
            {
                var point = this.m___ToPoint(symbolPoint._getX(), symbolPoint._getY());
                if (point != null)
                {
                    points.push(point);
                }
            });
            return points;
        }

        /// <summary>
        /// Draws the segments stored by the most recent layout.
        /// </summary>
        public void _draw(IRender render, IRenderContext context)
        {
            this._renderSeriesSegments(render, context, this.m__SeriesSegments);
        }

        /// <summary>
        /// Interior test: true only if every polyline contains the point, which also makes it true
        /// when there are no polylines. Unlike contains, which tests strokes, it needs every shape
        /// rather than any.
        /// </summary>
        public bool _contains(IPoint point)
        {
            var contains = true;
            var polylines = this.m___BuildPolylines(this.m__SeriesSegments, this.lineAspect);
            foreach (IPolylineShape polyline in polylines)
            {
                if (!_ShapeUtil._shapeContainsPoint(polyline, point))
                {
                    contains = false;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool _cutOff()
        {
            return false;
        }

        /// <summary>
        /// Freshly built polylines for the current segments and aspect, each returned as a clone.
        /// </summary>
        public override List<IShape> _shapes()
        {
            List<IShape> shapes = new List<IShape>();
            var polylines = this.m___BuildPolylines(this.m__SeriesSegments, this.lineAspect);
            foreach (IPolylineShape polyline in polylines)
            {
                shapes.push(polyline.clone());
            }
            return shapes;
        }

        public List<ISeriesSegment> _getSeriesSegments()
        {
            return this.m__SeriesSegments;
        }

        /// <summary>
        /// Replaces the stored runs directly; the next layout pass overwrites them.
        /// </summary>
        public void _setSeriesSegments(List<ISeriesSegment> value)
        {
            this.m__SeriesSegments = value;
        }

        /// <summary>
        /// Starts with no segments, which keeps the draw and query methods working on an empty list
        /// before any layout.
        /// </summary>
        public _LineCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data)
            : base(ownerView, data)
        {
            m__SeriesSegments = new List<ISeriesSegment>();
            m__LineSegmentsBuilder = new _LineSegmentsBuilder();
            m__DisplayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
        }

        /// <summary>
        /// The point view type follows the axis mode: linear gives XY, radial gives radial, and any
        /// other mode gives polygonal. Each new view receives the series' current point view count
        /// as its index.
        /// </summary>
        protected override ISymbolCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            var axisMode = this._getAxisMode();
            if (axisMode == AxisMode.Linear)
            {
                return new _XySymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count);
            }
            else if (axisMode == AxisMode.Radial)
            {
                return new _RadialSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count);
            }
            return new _PolygonalSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count);
        }

        /// <summary>
        /// Segments are regenerated after the base layout on every layout pass, from the scale
        /// values at that time.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            this.m___GenerateSeriesSegments();
        }

        /// <summary>
        /// Picks the stroke in rising priority: palette default, then the explicit series color,
        /// then the gradient scale, then the plot color policy. Each later non-null result
        /// overwrites the earlier one.
        /// </summary>
        protected override void _applyColor(IStyle style)
        {
            var dataModel = this._getCartesianSeriesDataModel();
            var ownerView = this._ownerView;

            var color = this._getDefinition()._paletteColorProvider._defaultColor();

            if (color != null)
            {
                style.stroke = color;
            }

            if (this.color != null)
            {
                style.stroke = this.color;
            }

            if (dataModel._getGradientColorScale() != null)
            {
                // Gradient color scale.

                var minValue = Double.MaxValue;
                var maxValue = Double.MinValue;

                foreach (var pointView in this._pointViews)
                {
                    if (pointView != null)
                    {
                        var yValue = ownerView._getYScaleValue(pointView);
                        if (yValue.upperY.HasValue && !Functions.isNaN(yValue.upperY))
                        {
                            var value = (double)yValue.upperY.Value;
                            if (value > maxValue)
                            {
                                maxValue = value;
                            }
                            if (value < minValue)
                            {
                                minValue = value;
                            }
                        }
                    }
                }

                // The gradient is built at 360 degrees over the scanned range.
                style.stroke = _LinearGradientColor._fromDegree(360, dataModel._getGradientColorScale()._calculateColorStopsOfRange(minValue, maxValue));
            }

            var plotView = this._getPlotView();
            // Asks the built-in policy builders for a policy matching the plot's plugins; a
            // non-null color from that policy wins over everything above.
            var plotColorPolicy = _BuildInPlotColorPolicyBuilderCollection._defaultBuilders()._plotColorPolicy(
                plotView,
                plotView._getDefinition()._plotConfigOption.plugins,
                plotView._getDefinition()._pluginCollection
                );
            if (plotColorPolicy != null)
            {
                var policyColor = plotColorPolicy._buildColor(this);
                if (policyColor != null)
                {
                    style.stroke = policyColor;
                }
            }
        }

        /// <summary>
        /// Drawing is delegated to the pipeline inside a single transform bracket.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            {
                this.m__DisplayablePipeLine._flush(render, context);
            }
            render.restoreTransform();
        }

        /// <summary>
        /// Only at the matching z level, and only inside the view rectangle, is the point tested
        /// against each polyline stroke. On a stroke hit, a series-level result is returned if the
        /// prediction accepts it. If the prediction rejects it, null is returned at once and the
        /// base test is skipped. A miss falls through to the base test, and a different z level
        /// returns null.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel == currentZLevel)
            {
                var rectangle = this._rectangle();
                if (rectangle != null && rectangle.contains(point))
                {
                    var polylines = this.m___BuildPolylines(this.m__SeriesSegments, this.lineAspect);
                    if (polylines != null && polylines.Count > 0)
                    {
                        foreach (IPolylineShape polyline in polylines)
                        {
                            if (polyline != null && _ShapeUtil._shapeStrokeContainsPoint(polyline, point))
                            {
                                var hitTestResult = new HitTestResult(point, this, this, ElementType.Series, null);
                                if (prediction == null || prediction.predicate(hitTestResult))
                                {
                                    return hitTestResult;
                                }
                                return null;
                            }
                        }
                    }
                }
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        private List<List<ICartesianPointView>> m__SplitPointViews(List<ICartesianPointView> pointViews)
        {
            if (pointViews.Count <= 0)
            {
                return new List<List<ICartesianPointView>>();
            }

            // For a closed shape, the first point view is appended to the end so the last run
            // leads back to the starting point.
            pointViews = pointViews.slice();
            if (this.m___isShapeConnected())
            {
                pointViews.push(pointViews[0]);
            }

            // Split point view by group index or data order.
            var groupedPointViews = new List<List<ICartesianPointView>>();
            var pointViewCount = pointViews.Count;
            var groupOfPointView = 0;
            // Points without an x scale value, or filtered as Empty, are skipped before their
            // connection to the next point is checked. A new group starts whenever a point is not
            // connected to its successor. Example: A, B, C, D with B not connected to C gives [A,
            // B] and [C, D].
            for (var i = 0; i < pointViewCount; i++)
            {
                var pointView = pointViews[i];
                var labelIndex = this._getCartesianGroupView()._getXScaleValue(pointView);
                if (!labelIndex.HasValue)
                {
                    continue;
                }
                if (pointView._dataScaleFilteredType == _DataScaleFilteredType.Empty)
                {
                    continue;
                }

                // A group list is created only when its first point arrives. Because the index
                // only advances right after a push, the group count is always equal to the index
                // or one more.
                if (groupedPointViews.Count == groupOfPointView)
                {
                    groupedPointViews.push(new List<ICartesianPointView>());
                }
                groupedPointViews[groupOfPointView].push(pointView);

                if (i < pointViewCount - 1)
                {
                    var nextPointView = pointViews[i + 1];
                    if (!this._getConnectedStatus(pointView, nextPointView))
                    {
                        groupOfPointView++;
                    }
                }
            }
            return groupedPointViews;
        }

        /// <summary>
        /// Each run becomes one series segment. Every point view gets its coordinate (null when y
        /// is missing) and is then used directly as a symbol point.
        /// </summary>
        private void m___GenerateSeriesSegments()
        {
            this.m__SeriesSegments = new List<ISeriesSegment>();
            var pointViews = this.m__SplitPointViews(this._viewportPointViews());
            for (var i = 0; i < pointViews.Count; i++)
            {
                var pointView = pointViews[i].asArray<ISymbolCartesianPointView>();
                var symbolPoints = new List<ISymbolPoint>();
                pointView.forEach(item =>
                {
                    var point = this.m___getPoint(item);
                    item._setCoordinateValue(point);
                    symbolPoints.push(item);
                });
                this.m__SeriesSegments.push(new _SeriesSegment<ISymbolPoint>(symbolPoints));
            }
        }

        /// <summary>
        /// Uses upperY, the top value of the y scale result. A missing or NaN y gives null;
        /// otherwise the group view maps x and y to a data point position.
        /// </summary>
        private IPoint m___getPoint(ISymbolCartesianPointView pointView)
        {
            var ownerView = this._getCartesianGroupView();

            var x = ownerView._getXScaleValue(pointView);
            var yValue = ownerView._getYScaleValue(pointView);

            var y = yValue.upperY;

            if (Functions.isNaN(y) || !y.HasValue)
            {
                return null;
            }
            return ownerView._getDataPointAxisValue(x, yValue.upperY);
        }

        /// <summary>
        /// The shape is closed only when all of these hold: the axis mode is not linear, the x
        /// dimension is a category dimension, the plot is not stacked, and _canAppendPointView
        /// allows it.
        /// </summary>
        private bool m___isShapeConnected()
        {
            var plotView = this._ownerView._getCartesianPlotView();
            if (this._getAxisMode() != AxisMode.Linear)
            {
                if (!(this._dataModel._group()._x() is ICategoryDimension))
                {
                    return false;
                }

                if (plotView._isStack())
                {
                    return false;
                }

                if (this._canAppendPointView())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies only the stroke properties the segment style sets; a null property keeps the
        /// series-level value.
        /// </summary>
        private void m___OverwriteDefaultPointSymbolStyle(IStyle defaultStyle, IStyle endStyle)
        {
            // Check if new value is available.
            if (endStyle.strokeWidth != null)
            {
                defaultStyle.strokeWidth = endStyle.strokeWidth;
            }
            if (endStyle.strokeOpacity != null)
            {
                defaultStyle.strokeOpacity = endStyle.strokeOpacity;
            }
            if (endStyle.stroke != null)
            {
                defaultStyle.stroke = endStyle.stroke;
            }
            if (endStyle.strokeDasharray != null)
            {
                defaultStyle.strokeDasharray = endStyle.strokeDasharray;
            }
        }

        /// <summary>
        /// Answers with this view as the tooltip model when the point lies on any stroke, and null
        /// otherwise.
        /// </summary>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            if (this.contains(new Point(x, y)))
            {
                return this;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// True as soon as any polyline's stroke contains the point; false when there are no
        /// polylines.
        /// </summary>
        public bool contains(IPoint point)
        {
            var contains = false;
            var polylines = this.m___BuildPolylines(this.m__SeriesSegments, this.lineAspect);
            foreach (IPolylineShape polyline in polylines)
            {
                if (polyline != null && _ShapeUtil._shapeStrokeContainsPoint(polyline, point))
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        /// <summary>
        /// Always null.
        /// </summary>
        public ITooltipContent _tooltipContent()
        {
            return null;
        }

        /// <summary>
        /// Turns a stroke hit into the pair of point views around it. segmentLength adds up the
        /// segment counts of the polylines before the hit one. It adds one more for each break
        /// between unconnected polylines, so the local index becomes an index into the viewport
        /// point views. Example: the first polyline has 3 segments and is not connected to the
        /// second; a hit at local index 1 in the second gives 3 + 1 + 1 = 5.
        /// </summary>
        public IShapeSegment _findSegment(IPoint point)
        {
            var segmentLength = 0d;
            var polylines = this.m___BuildPolylines(this.m__SeriesSegments, this.lineAspect);
            for (var i = 0; i < polylines.Count; i++)
            {
                var segmentHittestShape = polylines[i] as ISegmentHittestShape;
                if (segmentHittestShape == null)
                {
                    continue;
                }
                var tempSegmentLength = segmentHittestShape._hittest(point);
                // A result of -1 means this polyline was not hit.
                if (tempSegmentLength != -1)
                {
                    var pointViews = this._viewportPointViews();
                    var startPointView = pointViews[(int)(segmentLength + tempSegmentLength)];
                    // The modulo wraps the end back to the first point view when the hit is on the
                    // final segment of a closed shape.
                    var endPointView = pointViews[(int)(segmentLength + tempSegmentLength + 1) % pointViews.Count];
                    return new _ShapeSegment(startPointView, endPointView);
                }
                segmentLength += segmentHittestShape._segmentLength;
                if (i + 1 < polylines.Count)
                {
                    var nextHittestShape = polylines[i + 1] as ISegmentHittestShape;
                    if (nextHittestShape != null && !segmentHittestShape._isConnect(nextHittestShape))
                    {
                        segmentLength++;
                    }
                }
            }
            return null;
        }
    }
}
