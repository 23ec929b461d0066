/*
 * Builds, lays out and draws the filled area shapes of one series in Cartesian, radial or
 * polygonal axis mode. Layout turns the viewport point views into one area shape per connected run
 * of points and records each run's point views in a parallel list. It then fills in missing lower
 * edges from the shared base line, converts the points to pixels in place, and reshapes the edges
 * to the chosen line aspect. Drawing is flushed through the display pipeline; each shape is
 * filled, split at upper/lower crossings when range values invert, and then outlined. Hit testing,
 * tooltips and segment lookup read the same pixel-space shapes.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;


namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// DOT View 模型系列。
    /// </summary>
    public class _AreaCartesianSeriesView : _BaseCartesianSeriesView<IAreaCartesianGroupView, ISymbolCartesianPointView>,
        IAreaCartesianSeriesView, IQueryShowTooltipModel, IShowTooltipModel
    {
        /// <summary>
        /// Area shapes from the latest layout, one per connected run of points; its indices line up
        /// with m_shapePointViews, which _hasInvertedRange and _getSegmentDirections rely on
        /// through indexOf.
        /// </summary>
        private List<IAreaShape> m_seriesShapes = new List<IAreaShape>();
        /// <summary>
        /// Point views that fed each shape, at the same index as the shape in m_seriesShapes;
        /// rebuilt by _buildAreaShapes on every layout.
        /// </summary>
        private List<List<ICartesianPointView>> m_shapePointViews = new List<List<ICartesianPointView>>();
        /// <summary>
        /// Overrides the plot's line aspect when set; null means the lineAspect getter falls back
        /// to the plot configuration.
        /// </summary>
        LineAspect? _lineArea;
        /// <summary>
        /// Exposed through queryInterface under "IDisplayablePipeLine" and flushed by _drawView.
        /// </summary>
        readonly DisplayablePipeLine m_displayablePipeLine;

        /// <summary>
        /// 构造函数。
        /// </summary>
        public _AreaCartesianSeriesView(IAreaCartesianGroupView ownerView, ICartesianSeriesDataModel data)
          :
          base(ownerView, data)
        {
            _lineArea = null;
            this.m_displayablePipeLine = new DisplayablePipeLine(this);
        }
        /// <summary>
        /// The index given to each new point view is the current count of point views, so views are
        /// numbered in creation order; any axis mode other than Cartesian or Radial gets the
        /// polygonal view.
        /// </summary>
        protected override ISymbolCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            switch (_getAxisMode())
            {
                case AxisMode.Cartesian: return new _XySymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
                case AxisMode.Radial: return new _RadialSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
                default: return new _PolygonalSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
            }
        }

        /// <summary>
        /// Reads the override when one was assigned, else the plot option, so assigning a value
        /// hides later changes to the plot option.
        /// </summary>
        public LineAspect lineAspect
        {
            get { return _lineArea == null ? this._getDefinition()._plotConfigOption.lineAspect : _lineArea.Value; }
            set { _lineArea = value; }
        }
        /// <summary>
        /// Only the pipeline name is answered here; every other name goes to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
                return this.m_displayablePipeLine;
            return base.queryInterface(name);
        }

        /// <summary>
        /// Fills every shape with stroke width 0 so the fill draws no outline, and leaves outlines
        /// to _drawBorder. A shape whose range points invert is split into pieces at the crossings
        /// of its upper and lower edges.
        /// </summary>
        public void _renderAreaShapes(IRender render, IRenderContext context, List<IAreaShape> areaShapes)
        {
            _applyStyle(render, context);
            foreach (IAreaShape areaShape in areaShapes)
            {
                if (!this._hasInvertedRange(areaShape))
                {
                    render.beginTransform();
                    render.strokeWidth = 0;
                    render.drawPolygon(areaShape._xs(), areaShape._ys(), null, null);
                    render.restoreTransform();
                }
                else
                {
                    // Pieces and directions are matched by position: piece i is drawn with
                    // direction i, so a piece without a direction entry keeps the normal style.
                    List<_PolygonShape> polygonShapes = _splitPolygonShapes(areaShape);
                    List<double> polygonDirections = _getSegmentDirections(areaShape);
                    for (int i = 0; i < polygonShapes.Count; ++i)
                    {
                        render.beginTransform();
                        // The flag is set only around the _applyStyle call and cleared straight
                        // after, so the _applyDataPointStyle override in this class picks altStyle
                        // only for descending pieces and no later styling inherits it.
                        context._altStyle = false;
                        // A negative direction means previous exceeded value for that run;
                        // altStyle is used only when the plot defines one.
                        if (i < polygonDirections.Count && polygonDirections.get(i) < 0 && _getDefinition()._plotConfigOption.altStyle != null)
                            context._altStyle = true;

                        _applyStyle(render, context);
                        context._altStyle = false;
                        render.strokeWidth = 0;
                        render.drawPolygon(polygonShapes[i].points.map(o => o.x), polygonShapes[i].points.map(o => o.y), null, null);
                        render.restoreTransform();
                    }
                }

                // The outline runs once per shape after its fill, whether or not the shape was
                // split.
                this._drawBorder(render, areaShape);
            }
        }
        public void _draw(IRender render, IRenderContext context)
        {
            // Draws whatever shapes the last layout or _setSeriesShapes left in place.
            _renderAreaShapes(render, context, _getSeriesShapes());
        }
        /// <summary>
        /// True when any shape contains the point; false when there are no shapes.
        /// </summary>
        public bool _contains(IPoint point)
        {
            bool ex = false;

            // Uses _ShapeUtil's containment test, unlike contains below, which tests the outline
            // with _Util.IsPointInPolygon2.
            foreach (IAreaShape areaShape in m_seriesShapes)
            {
                if (_ShapeUtil._shapeContainsPoint(areaShape, point))
                {
                    ex = true;
                    break;
                }
            }

            return ex;
        }
        public bool _cutOff() { return false; }
        /// <summary>
        /// Returns clones of the stored shapes in a new list rather than the shapes that drawing
        /// and hit testing use.
        /// </summary>
        public override List<IShape> _shapes()
        {
            List<IShape> retAreaShapes = new List<IShape>();
            foreach (IAreaShape areaShape in m_seriesShapes)
                retAreaShapes.push(areaShape.clone());
            return retAreaShapes;
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller reach _hasInvertedRange
        /// and _getSegmentDirections.
        /// </summary>
        public List<List<ICartesianPointView>> _getShapePointViews()
        {
            return m_shapePointViews;
        }
        public void _setShapePointViews(List<List<ICartesianPointView>> value)
        {
            m_shapePointViews = value;
        }
        public List<IAreaShape> _getSeriesShapes()
        {
            return m_seriesShapes;
        }
        /// <summary>
        /// Each entry is cast with as, so any shape that is not an _AreaShape is stored as null.
        /// </summary>
        public void _setSeriesShapes(List<IAreaShape> value)
        {
            m_seriesShapes = value.map<IAreaShape, IAreaShape>(a => a as _AreaShape);
        }
        /// <summary>
        /// Order matters: the base layout runs first, then shapes and their point views are rebuilt
        /// from the viewport points in data values, then _layoutSeriesShapes completes lower edges
        /// from the context's base line and converts to pixels.
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);

            m_seriesShapes = _buildAreaShapes(_viewportPointViews());

            _BaseLine areaBaseLine = context._areaBaseLine;
            this._layoutSeriesShapes(_getCartesianSeriesDataModel(), areaBaseLine);
        }
        /// <summary>
        /// Colors are applied in rising precedence: the palette default sets fill and stroke, then
        /// either a gradient fill or the series color, and last the plot color policy, which
        /// overrides both when it yields a color. The gradient branch sets only the fill, so the
        /// stroke keeps the default color.
        /// </summary>
        protected override void _applyColor(IStyle style)
        {
            ICartesianSeriesDataModel dataModel = _getCartesianSeriesDataModel();
            IAreaCartesianGroupView ownerView = _ownerView;
            IColor defaultColor = _getDefinition()._paletteColorProvider._defaultColor();

            if (defaultColor != null)
            {
                style.fill = defaultColor;
                style.stroke = defaultColor;
            }

            if (dataModel._getGradientColorScale() != null)
            {
                // Starts inverted so any valid value replaces both bounds; if no point has a
                // usable y, the bounds stay inverted when passed on.
                double yMax = double.MinValue;
                double yMin = double.MaxValue;
                foreach (ISymbolCartesianPointView symbolCartesianPointView in _pointViews)
                {
                    if (symbolCartesianPointView == null)
                        continue;

                    // Both the upper and lower y of each point count, so a range series spans from
                    // its lowest lower value to its highest upper value; null and NaN values are
                    // skipped.
                    _YValueRange yScaleValue = ownerView._getYScaleValue(symbolCartesianPointView);
                    double? upperY = yScaleValue.upperY;
                    if (upperY.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yScaleValue.upperY))
                    {
                        if (upperY > yMax)
                            yMax = upperY.Value;
                        if (upperY < yMin)
                            yMin = upperY.Value;
                    }

                    double? lowerY = yScaleValue.lowerY;
                    if (lowerY.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yScaleValue.lowerY))
                    {
                        if (lowerY > yMax)
                            yMax = lowerY.Value;
                        if (lowerY < yMin)
                            yMin = lowerY.Value;
                    }
                }

                List<double> rangeYValue = _getGradientRange(yMin, yMax, _ownerView._yAxisView());
                double degree = rangeYValue.get(0);
                double num2 = rangeYValue.get(1);
                // The gradient runs at 360 degrees over the color stops for the widened range.
                style.fill = _LinearGradientColor._fromDegree(360, dataModel._getGradientColorScale()._calculateColorStopsOfRange(degree, num2));
            }
            else
            {
                IColor color2 = this.color;
                if (color2 != null)
                {
                    style.fill = color2;
                    style.stroke = color2;
                }
            }

            IPlotView plotView = _getPlotView();
            // The policy is built from the plot's plugin options and plugin collection; a null
            // policy or null color leaves the colors chosen above.
            IPlotColorPolicy plotColorPolicy = _BuildInPlotColorPolicyBuilderCollection._defaultBuilders()._plotColorPolicy(plotView, plotView._getDefinition()._plotConfigOption.plugins, plotView._getDefinition()._pluginCollection);
            if (plotColorPolicy != null)
            {
                IColor color = plotColorPolicy._buildColor(this);

                if (color != null)
                {
                    style.fill = color;
                    style.stroke = color;
                }
            }
        }
        /// <summary>
        /// Widens the data range toward the axis bound or zero; at most one branch applies. With an
        /// axis of 10..100 and data 20..50, min becomes 10, giving [10, 50]. With an axis of
        /// -5..100 and data 20..50, the first two tests fail and min becomes 0, giving [0, 50].
        /// With an axis of -100..-10 and data -50..-20, max becomes -10. Both axis bounds must have
        /// values.
        /// </summary>
        private List<double> _getGradientRange(double min, double max, IAxisView axisView)
        {
            double axisMinimum = axisView._scaleModel._minimum.Value;
            double axisMaximum = axisView._scaleModel._maximum.Value;

            if (axisMinimum >= 0.0 && min > axisMinimum)
            {
                min = axisMinimum;
            }
            else if (axisMaximum <= 0.0 && max < axisMaximum)
            {
                max = axisMaximum;
            }
            else if (max > 0.0 && min > 0.0)
            {
                min = 0;
            }
            else if (max < 0.0 && min < 0.0)
            {
                max = 0;
            }

            return new List<double> { min, max };
        }
        /// <summary>
        /// Cuts the region between the upper and lower edges into polygons at each point where an
        /// upper segment crosses a lower segment. Each polygon is the previous crossing, then the
        /// upper points since the last cut, then the new crossing, then the lower points back to
        /// the last cut. For an upper edge (0,1),(2,-1) and a lower edge (0,0),(2,0), the crossing
        /// (1,0) gives [(0,1),(1,0),(0,0)] and then [(1,0),(2,-1),(2,0)]. A null shape gives an
        /// empty list; otherwise there is one more piece than there are crossings.
        /// </summary>
        private List<_PolygonShape> _splitPolygonShapes(IAreaShape areaShape)
        {
            List<_PolygonShape> polygonShapes = new List<_PolygonShape>();
            if (areaShape == null)
                return polygonShapes;

            List<IPoint> upperPoints = areaShape._upperLine();
            List<IPoint> lowerPoints = areaShape._lowerLine();
            double upperStart = 0;
            double lowerStart = 0;
            IPoint temp = null;

            for (int upperIndex = 0; upperIndex < upperPoints.Count - 1; upperIndex++)
            {
                for (int lowerIndex = 0; lowerIndex < lowerPoints.Count - 1; lowerIndex++)
                {
                    IPoint upperStartPoint = upperPoints.get(upperIndex);
                    IPoint upperEndPoint = upperPoints.get(upperIndex + 1);
                    IPoint lowerStartPoint = lowerPoints.get(lowerIndex);
                    IPoint lowerEndPoint = lowerPoints.get(lowerIndex + 1);

                    // 求交点
                    IPoint crossPoint = _AlgorithmUtils._getCrossPoint(upperStartPoint, upperEndPoint, lowerStartPoint, lowerEndPoint);
                    // A crossing that falls on the start point of either segment is skipped, since
                    // that point is also the end of the preceding segment.
                    if (crossPoint == null || crossPoint.equalsWith(upperStartPoint) || crossPoint.equalsWith(lowerStartPoint))
                        continue;

                    // 添加一段多边形
                    List<IPoint> points = new List<IPoint>();
                    if (temp != null)
                        points.push(temp);
                    for (double k = upperStart; k <= upperIndex; k++)
                        points.push(upperPoints.get(k));
                    points.push(crossPoint);
                    for (double k = lowerIndex; k >= lowerStart; k--)
                        points.push(lowerPoints.get(k));
                    polygonShapes.push(new _PolygonShape(points));

                    // The next piece resumes after the segments just cut, and the crossing becomes
                    // its first vertex.
                    upperStart = upperIndex + 1;
                    lowerStart = lowerIndex + 1;
                    temp = crossPoint;
                }
            }

            // The last piece takes the remaining upper points and the remaining lower points in
            // reverse, which closes the polygon.
            List<IPoint> lastPoints = new List<IPoint>();
            if (temp != null)
                lastPoints.push(temp);
            for (double k = upperStart; k < upperPoints.Count; k++)
                lastPoints.push(upperPoints.get(k));
            for (double k = lowerPoints.Count - 1; k >= lowerStart; k--)
                lastPoints.push(lowerPoints.get(k));

            polygonShapes.push(new _PolygonShape(lastPoints));

            return polygonShapes;
        }
        /// <summary>
        /// Looks up the shape's point views by its index in m_seriesShapes. Returns true when any
        /// range point has previous greater than value, with missing values read as 0; returns
        /// false when the shape is not found or has no point views.
        /// </summary>
        private bool _hasInvertedRange(IAreaShape areaShape)
        {
            double index = this.m_seriesShapes.indexOf(areaShape);

            if (index < 0 || index >= this.m_shapePointViews.Count || this.m_shapePointViews.get(index) == null || this.m_shapePointViews.get(index).Count <= 0)
                return false;

            foreach (ICartesianPointView cartesianPointView in this.m_shapePointViews.get(index))
            {
                if (!cartesianPointView._isRangePointView())
                    continue;

                INumberStackValue stackValue = cartesianPointView._getDisplayValue();
                double previousValue = stackValue.previous.HasValue ? stackValue.previous.Value : 0;
                double cacheValue = stackValue.value.HasValue ? stackValue.value.Value : 0;
                if (previousValue > cacheValue)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Gives +1, -1 or 0 per range point (previous below, above or equal to value), then keeps
        /// a nonzero entry only when it differs from the raw entry before it. For example [1, 1,
        /// -1, -1, 1] becomes [1, -1, 1], one sign per run. It is reached only when
        /// _hasInvertedRange found a range point, so the raw list is not empty.
        /// </summary>
        private List<double> _getSegmentDirections(IAreaShape areaShape)
        {
            List<double> directions = new List<double>();
            double index = this.m_seriesShapes.indexOf(areaShape);
            if (index >= 0 && index < this.m_shapePointViews.Count && this.m_shapePointViews.get(index) != null && this.m_shapePointViews.get(index).Count > 0)
            {
                foreach (ICartesianPointView cartesianPointView in this.m_shapePointViews.get(index))
                {
                    if (!cartesianPointView._isRangePointView())
                        continue;

                    INumberStackValue stackValue = cartesianPointView._getDisplayValue();
                    double previousValue = stackValue.previous.HasValue ? stackValue.previous.Value : 0;
                    double cacheValue = stackValue.value.HasValue ? stackValue.value.Value : 0;
                    if (previousValue < cacheValue)
                        directions.push(1d);
                    else if (previousValue > cacheValue)
                        directions.push(-1d);
                    else
                        directions.push(0d);
                }
            }

            List<double> ret = new List<double>();
            if (directions.get(0) != 0)
                ret.push(directions.get(0));
            for (int i = 1; i < directions.Count; i++)
            {
                if (directions.get(i) != 0 && directions.get(i) != directions.get(i - 1))
                    ret.push(directions.get(i));
            }
            return ret;
        }
        /// <summary>
        /// Styles are layered so later ones override earlier ones: the global style, then the
        /// plot's altStyle or normal style, then the series style, then this view's internal style.
        /// </summary>
        protected override void _applyDataPointStyle(IStyle style, IRenderContext context)
        {
            _OptionUtility._applyStyleOption(style, _getDefinition()._dvConfigOption.style);

            if (context._altStyle && _getDefinition()._plotConfigOption.altStyle != null)
                _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.altStyle);
            else
                _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.style);

            _OptionUtility._applyDataPointStyleOption(style, _getCartesianSeriesDataModel()._seriesStyle());
            _OptionUtility._applyDataPointStyleOption(style, _internalStyle());
        }
        /// <summary>
        /// The pipeline is flushed between a transform save and restore, so render state changed
        /// while drawing does not leak to later views.
        /// </summary>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();

            m_displayablePipeLine._flush(render, context);

            render.restoreTransform();
        }

        /// <summary>
        /// Searches from most to least specific (internal style, series style, plot style) and
        /// returns the first stroke width set, or null when none is set.
        /// </summary>
        public IStrokeWidthOption _getStyleStrokeWidth()
        {
            IDataPointStyleOption styleOption = _internalStyle();
            if (styleOption != null && styleOption.strokeWidth != null)
            {
                return styleOption.strokeWidth;
            }

            styleOption = _getCartesianSeriesDataModel()._seriesStyle();
            if (styleOption != null && styleOption.strokeWidth != null)
            {
                return styleOption.strokeWidth;
            }

            styleOption = _getDefinition()._plotConfigOption.style;
            if (styleOption != null && styleOption.strokeWidth != null)
            {
                return styleOption.strokeWidth;
            }

            return null;
        }
        /// <summary>
        /// In Cartesian mode nothing is drawn when every base value equals the one before it, which
        /// also holds for an empty or one-point lower edge. Equal or absent side widths outline the
        /// whole polygon with no fill; otherwise each side with a positive width is drawn on its
        /// own.
        /// </summary>
        private void _drawBorder(IRender render, IAreaShape areaShape)
        {
            if (_getAxisMode() == AxisMode.Cartesian)
            {
                List<double> baseValues = _swapAxes() ? areaShape.lowerYs() : areaShape.lowerXs();
                if (baseValues.every((value, index) => index == 0 || value == baseValues.get(index - 1)))
                    return;
            }

            IStrokeWidthOption strokeWidthOption = _getStyleStrokeWidth();

            if (strokeWidthOption == null ||
                (strokeWidthOption.top == strokeWidthOption.right &&
                strokeWidthOption.top == strokeWidthOption.bottom &&
                strokeWidthOption.top == strokeWidthOption.left))
            {
                // The uniform case uses whatever stroke width styling left on the render; zero
                // means no outline.
                if (render.strokeWidth == 0)
                    return;

                render.beginTransform();
                render.fill = _CssColor._none();
                render.drawPolygon(areaShape._xs(), areaShape._ys(), null, null);
                render.restoreTransform();
                return;
            }

            if (strokeWidthOption.top > 0)
            {
                render.strokeWidth = strokeWidthOption.top;
                // Top is the upper edge and bottom is the lower edge; left joins the first lower
                // point to the first upper point, right the last lower point to the last upper
                // point.
                render.drawLines(areaShape.upperXs(), areaShape.upperYs(), null, null);
            }
            if (strokeWidthOption.bottom > 0)
            {
                render.strokeWidth = strokeWidthOption.bottom;
                render.drawLines(areaShape.lowerXs(), areaShape.lowerYs(), null, null);
            }
            if (strokeWidthOption.left > 0)
            {
                render.strokeWidth = strokeWidthOption.left;
                List<double> n = areaShape.lowerXs().Count > 0 && areaShape.upperXs().Count > 0
                    ? new List<double> { areaShape.lowerXs().get(0), areaShape.upperXs().get(0) }
                    : new List<double>();
                List<double> o = areaShape.lowerYs().Count > 0 && areaShape.upperYs().Count > 0
                    ? new List<double> { areaShape.lowerYs().get(0), areaShape.upperYs().get(0) }
                    : new List<double>();

                if (n.Count > 0 && o.Count > 0)
                    render.drawLines(n, o, null, null);
            }
            if (strokeWidthOption.right > 0)
            {
                render.strokeWidth = strokeWidthOption.right;
                List<double> n = areaShape.lowerXs().Count > 0 && areaShape.upperXs().Count > 0
                    ? new List<double> { areaShape.lowerXs().get(areaShape.lowerXs().Count - 1), areaShape.upperXs().get(areaShape.upperXs().Count - 1) }
                    : new List<double>();
                List<double> o = areaShape.lowerYs().Count > 0 && areaShape.upperYs().Count > 0
                    ? new List<double> { areaShape.lowerYs().get(areaShape.lowerYs().Count - 1), areaShape.upperYs().get(areaShape.upperYs().Count - 1) }
                    : new List<double>();

                if (n.Count > 0 && o.Count > 0)
                    render.drawLines(n, o, null, null);
            }
        }
        /// <summary>
        /// Views on another z level never match. Outside the view rectangle the base test decides.
        /// The first shape whose outline holds the point yields a Series hit; if the prediction
        /// rejects that hit the result is null, with no fallback to the base test.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
                return null;

            IRectangle a = this._rectangle();
            if (a == null || !a.contains(point))
                return base._hitTest(point, currentZLevel, prediction);

            foreach (IAreaShape areaShape in this.m_seriesShapes)
            {
                if (!_Util.IsPointInPolygon2(point, areaShape._xs(), areaShape._ys()))
                    continue;

                HitTestResult b = new HitTestResult(point, this, this, ElementType.Series, null);
                return prediction == null || prediction.predicate(b) ? b : null;
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        private bool _isEmptyPointView(ICartesianPointView pointView)
        {
            return pointView._dataScaleFilteredType == _DataScaleFilteredType.Empty;
        }
        /// <summary>
        /// Walks a copy of the point views, so appending the first point to close the ring in
        /// non-Cartesian, category, non-stacked mode does not change the caller's list. Points with
        /// no x or an empty filter type are skipped. Each kept point adds upper and lower data
        /// points when those y values are usable, and a break in connection starts a new shape.
        /// With five points where the third and fourth are not connected, the result is shapes from
        /// points 0 to 2 and 3 to 4. The final shape is always pushed, so a non-empty input gives
        /// at least one shape, possibly with empty edges.
        /// </summary>
        private List<IAreaShape> _buildAreaShapes(List<ICartesianPointView> pointViews)
        {
            if (pointViews.Count <= 0)
                return new List<IAreaShape>();

            var area = _ownerView._getCartesianPlotView() as IAreaCartesianPlotView;
            var axisMode = _getAxisMode();
            var shapeStartIndex = 0.0;
            m_shapePointViews = new List<List<ICartesianPointView>>();
            var areaShapes = new List<IAreaShape>();
            var upperPoints = new List<IPoint>();
            var lowerPoints = new List<IPoint>();

            pointViews = pointViews.slice();
            if (axisMode != AxisMode.Cartesian && _dataModel._group()._x() is ICategoryDimension && !area._isStack() && _canAppendPointView())
                pointViews.push(pointViews.get(0));

            var count = pointViews.Count;
            for (int i = 0; i < count; i++)
            {
                var pointView = pointViews.get(i);
                var xValue = _getCartesianGroupView()._getXScaleValue(pointView);
                // 缺值点直接跳过
                if (!xValue.HasValue || this._isEmptyPointView(pointView))
                    continue;

                // The point-view list for the current shape is created on first use, so a shape
                // whose points were all skipped gets no list.
                if (m_shapePointViews.Count == shapeStartIndex)
                    m_shapePointViews.push(new List<ICartesianPointView>());
                else if (m_shapePointViews.get(shapeStartIndex) == null)
                    m_shapePointViews.set(shapeStartIndex, new List<ICartesianPointView>());
                m_shapePointViews.get(shapeStartIndex).push(pointView);

                var yValue = _getCartesianGroupView()._getYScaleValue(pointView);
                if (yValue.upperY.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yValue.upperY))
                    upperPoints.push(new Point(xValue.Value, yValue.upperY.Value));
                if (yValue.lowerY.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yValue.lowerY))
                    lowerPoints.push(new Point(xValue.Value, yValue.lowerY.Value));

                // The last point has no successor to test for connection.
                if (i == count - 1)
                    break;

                // x 进位或者相同判断
                if (!this._getConnectedStatus(pointView, pointViews.get(i + 1)))
                {
                    areaShapes.push(new _AreaShape(lowerPoints, upperPoints));
                    shapeStartIndex += 1;
                    lowerPoints = new List<IPoint>();
                    upperPoints = new List<IPoint>();
                }
            }

            areaShapes.push(new _AreaShape(lowerPoints, upperPoints));
            return areaShapes;
        }
        /// <summary>
        /// Works in two stages per shape. A shape with an upper edge but no lower edge gets its
        /// lower edge from the base line between its first and last upper x; the base line also
        /// absorbs the upper edge when the series is stacked by a stack group detail, so later
        /// series stack on it. A data-value clone is then taken before the points are converted to
        /// pixels in place, and both forms go to _applyLineAspect.
        /// </summary>
        private void _layoutSeriesShapes(ICartesianSeriesDataModel a, _BaseLine b)
        {
            ICartesianGroupView ownerView = _ownerView;
            var axisMode = _getAxisMode();
            bool isCategory = a._group()._x() is ICategoryDimension;
            IAxisView xAxisView = ownerView._xAxisView();
            IAxisView yAxisView = ownerView._yAxisView();
            LineAspect drawLineAspect = lineAspect;

            foreach (IAreaShape areaShape in m_seriesShapes)
            {
                if (areaShape._upperLine().Count > 0 && areaShape._lowerLine().Count == 0)
                {
                    // In non-Cartesian mode the base segment is taken only for category x when the
                    // upper edge is not already closed, that is, when its last point differs from
                    // its first.
                    if (axisMode == AxisMode.Cartesian ||
                        (isCategory && !areaShape._upperLine().get(areaShape._upperLine().Count - 1).equalsWith(areaShape._upperLine().get(0))))
                    {
                        foreach (IPoint point in b._takeSegment(areaShape.upperXs().get(0), areaShape.upperXs().get(areaShape.upperXs().Count - 1)))
                            areaShape._lowerLine().push(point);
                    }

                    if (axisMode != AxisMode.Cartesian && isCategory && !ownerView._isStack() && areaShape._lowerLine().Count > 0)
                        areaShape._lowerLine().push(areaShape._lowerLine().get(0).clone());

                    IDetailValue detailValue = a._detailValue();
                    if (detailValue != null && detailValue._definition() is IStackGroupDetailEncodingDefintion)
                        b._mergeSegment(areaShape._upperLine().map(point => point.clone()));
                }

                // The clone keeps data values, which the step aspects need; the original is
                // converted to pixels below.
                IShape dataShape = areaShape.clone();

                foreach (IPoint point in areaShape._upperLine())
                {
                    if (!this._toPixelPoint(ownerView, axisMode, xAxisView, yAxisView, point))
                    {
                        // One point that fails to convert hides the whole series view, not just
                        // this shape.
                        _visible = false;
                        break;
                    }
                }
                foreach (IPoint point in areaShape._lowerLine())
                {
                    if (!this._toPixelPoint(ownerView, axisMode, xAxisView, yAxisView, point))
                    {
                        _visible = false;
                        break;
                    }
                }

                this._applyLineAspect(drawLineAspect, areaShape, dataShape as IAreaShape);
            }
        }
        /// <summary>
        /// Converts a data point to pixels in place and returns false when either axis scale gives
        /// no value or NaN. After the optional swap, polar modes use the first value as radius and
        /// the second as the angle for cos and sin, offset by the group's center: radius 10 and
        /// angle 0 with center (100, 100) give (110, 100).
        /// </summary>
        private bool _toPixelPoint(ICartesianGroupView a, AxisMode b, IAxisView c, IAxisView d, IPoint e)
        {
            double? value1 = c._scaleModel._value(new double?(e.x));
            double? value2 = d._scaleModel._value(new double?(e.y));
            if (!value1.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value1) ||
                !value2.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(value2))
                return false;

            if (_swapAxes())
            {
                double? nullable = value1;
                value1 = value2;
                value2 = nullable;
            }

            if (b == AxisMode.Polygonal || b == AxisMode.Radial)
            {
                double radius = value1.HasValue ? value1.Value : 0;
                e.x = GrapeCity.DataVisualization.TypeScript.Math.cos(value2) * radius + a._cx();
                e.y = GrapeCity.DataVisualization.TypeScript.Math.sin(value2) * radius + a._cy();
                return true;
            }

            e.x = value1.Value;
            e.y = value2.Value;
            return true;
        }
        /// <summary>
        /// Replaces the contents of the shape's own edge lists, not the list references, so holders
        /// of those lists see the new points. Nothing changes when the aspect line is null, empty,
        /// or the very list passed in, as with Polygonal.
        /// </summary>
        private void _applyLineAspect(LineAspect a, IAreaShape b, IAreaShape c)
        {
            List<IPoint> bBottomLine = b._lowerLine();
            List<IPoint> cBottomLine = c._lowerLine();
            List<IPoint> aBottomLine = _getAspectLine(a, bBottomLine, cBottomLine);

            if (aBottomLine != null && aBottomLine.Count > 0 && bBottomLine != aBottomLine)
            {
                bBottomLine.setLength(0);
                foreach (IPoint var in aBottomLine)
                    bBottomLine.push(var);
            }

            List<IPoint> bTopLine = b._upperLine();
            List<IPoint> cTopLine = c._upperLine();
            List<IPoint> aTopLine = _getAspectLine(a, bTopLine, cTopLine);

            if (aTopLine == null || aTopLine.Count <= 0 || bTopLine == aTopLine)
                return;

            bTopLine.setLength(0);
            foreach (IPoint var in aTopLine)
                bTopLine.push(var);
        }
        /// <summary>
        /// Spline and Bezier curves are built from the pixel edge b; step lines are built from the
        /// data edge c and mapped to pixels point by point. An unknown aspect gives null, leaving
        /// the edge as it is.
        /// </summary>
        private List<IPoint> _getAspectLine(LineAspect a, List<IPoint> b, List<IPoint> c)
        {
            switch (a)
            {
                case LineAspect.Polygonal: return b;
                case LineAspect.Spline: return _getSplineLine(b);
                case LineAspect.BezierCurve: return _getBezierLine(b);
                case LineAspect.StepLeft: return _getStepLeftLine(c);
                case LineAspect.StepCenter: return _getStepCenterLine(c);
                case LineAspect.StepRight: return _getStepRightLine(c);
                default: return null;
            }
        }
        /// <summary>
        /// Splits the points into x and y arrays, fills the four control-point lists from them, and
        /// returns the points sampled from the resulting spline.
        /// </summary>
        private List<IPoint> _getSplineLine(List<IPoint> a)
        {
            List<double> d = a.map(o => o.x);
            List<double> e = a.map(o => o.y);

            List<IPoint> controlPointArray1 = new List<IPoint>();
            List<IPoint> controlPointArray2 = new List<IPoint>();
            List<IPoint> controlPointArray3 = new List<IPoint>();
            List<IPoint> controlPointArray4 = new List<IPoint>();

            _SplineCurveShape._calculateCoefficients(d, e, controlPointArray1, controlPointArray2, controlPointArray3, controlPointArray4, null, null);
            _SplineCurveShape splineCurveShape = new _SplineCurveShape(d, e, controlPointArray1, controlPointArray2, controlPointArray3, controlPointArray4, null);
            return splineCurveShape._getPoints();
        }
        /// <summary>
        /// Bezier control points are computed into a list of coordinate lists and the curve's
        /// sampled points are returned.
        /// </summary>
        private List<IPoint> _getBezierLine(List<IPoint> a)
        {
            List<double> d = a.map(o => o.x);
            List<double> e = a.map(o => o.y);

            List<List<double>> list = new List<List<double>>();
            _BezierCurveShape._calculateControlPoints(d, e, list, null, null);

            _BezierCurveShape _bezierCurveShape = new _BezierCurveShape(d, e, list, null);
            return _bezierCurveShape._getPoints();
        }
        /// <summary>
        /// The step utility adds the corner points for the step style in data values; each point is
        /// then mapped to pixels.
        /// </summary>
        private List<IPoint> _getStepLeftLine(List<IPoint> a)
        {
            return _StepShapesUtility._interpolatePointDataValues(a, LineAspect.StepLeft, false).map(o => _convertStepLeftPoint(o));
        }
        private List<IPoint> _getStepCenterLine(List<IPoint> a)
        {
            return _StepShapesUtility._interpolatePointDataValues(a, LineAspect.StepCenter, false).map(o => _convertStepCenterPoint(o));
        }
        private List<IPoint> _getStepRightLine(List<IPoint> a)
        {
            return _StepShapesUtility._interpolatePointDataValues(a, LineAspect.StepRight, false).map(o => _convertStepRightPoint(o));
        }
        /// <summary>
        /// Returns this view as the tooltip model when the point lies inside any of its shapes,
        /// else null.
        /// </summary>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            if (contains(new Point(x, y)))
            {
                return this;
            }

            return null;
        }
        public bool contains(IPoint point)
        {
            foreach (IAreaShape areaSharpPoints in this.m_seriesShapes)
            {
                if (_Util.IsPointInPolygon2(point, areaSharpPoints._xs(), areaSharpPoints._ys()))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// This view supplies no tooltip content of its own.
        /// </summary>
        public ITooltipContent _tooltipContent()
        {

            return null;
        }
        /// <summary>
        /// In Cartesian mode, returns the pair of consecutive viewport points whose pixel positions
        /// bracket the point along the category direction, as a half-open interval whose bounds
        /// flip on a reversed x axis; null when no pair brackets it. Other modes compare the
        /// point's angle with the angles of consecutive points and, when none match, return the
        /// segment that closes the ring from the last point back to the first.
        /// </summary>
        public IShapeSegment _findSegment(IPoint point)
        {
            if (_getAxisMode() == AxisMode.Cartesian)
            {
                var cartesianPointViews = _viewportPointViews();
                for (int i = 0; i < cartesianPointViews.Count - 1; i++)
                {
                    var pointViewA = cartesianPointViews.get(i);
                    var pointViewB = cartesianPointViews.get(i + 1);
                    var pixelPointA = _getPixelPoint(pointViewA);
                    var pixelPointB = _getPixelPoint(pointViewB);
                    bool found;
                    if (!_getCartesianPlotView()._xAxisView()._scaleModel._getReversed())
                    {
                        // With swapped axes the category runs along y, where pixel values fall as
                        // data values rise on a non-reversed axis, hence the descending test.
                        found = _swapAxes()
                            ? pixelPointA.y >= point.y && point.y > pixelPointB.y
                            : pixelPointA.x <= point.x && point.x < pixelPointB.x;
                    }
                    else
                    {
                        found = _swapAxes()
                            ? pixelPointA.y <= point.y && point.y < pixelPointB.y
                            : pixelPointA.x >= point.x && point.x > pixelPointB.x;
                    }

                    if (found)
                        return new _ShapeSegment(pointViewA, pointViewB);
                }
                return null;
            }

            var pointViews = _viewportPointViews();
            // A ring segment needs at least two points.
            if (pointViews.Count < 2)
                return null;

            var valueYAxis = _ownerView._verticalAxisView();
            double xOfCenter = _getCartesianGroupView()._cx();
            double yOfCenter = _getCartesianGroupView()._cy();
            double pointAngle = _getPointAngle(xOfCenter, yOfCenter, point);
            // Each point's angle comes from the vertical axis scale; points with no value are
            // skipped in the loop below.
            var valueYAxisValues = pointViews.map(pointView => _getAxisScaleValue(valueYAxis, pointView));
            for (int j = 0; j < valueYAxisValues.Count - 1; j++)
            {
                double? startAngle = valueYAxisValues.get(j);
                double? endAngle = valueYAxisValues.get(j + 1);
                if (!startAngle.HasValue || !endAngle.HasValue)
                    continue;

                bool found = _getCartesianPlotView()._xAxisView()._scaleModel._getReversed()
                    ? startAngle.Value >= pointAngle && pointAngle > endAngle.Value
                    : startAngle.Value <= pointAngle && pointAngle < endAngle.Value;
                if (found)
                    return new _ShapeSegment(pointViews.get(j), pointViews.get(j + 1));
            }
            return new _ShapeSegment(pointViews.get(pointViews.Count - 1), pointViews.get(0));
        }
        /// <summary>
        /// The segment's pixel position uses the upper y value.
        /// </summary>
        private IPoint _getPixelPoint(ICartesianPointView a)
        {
            ICartesianGroupView ownerView = _getCartesianGroupView();
            double? xValue = ownerView._getXScaleValue(a);
            _YValueRange yValue = ownerView._getYScaleValue(a);
            return ownerView._getDataPointAxisValue(xValue, yValue.upperY);
        }
        /// <summary>
        /// With swapped axes the x value is taken, else the upper y, and either is mapped through
        /// the given axis's scale.
        /// </summary>
        private double? _getAxisScaleValue(IAxisView a, ICartesianPointView b)
        {
            ICartesianGroupView ownerView = _getCartesianGroupView();
            double? value;
            if (_swapAxes())
            {
                value = ownerView._getXScaleValue(b);
            }
            else
            {
                value = ownerView._getYScaleValue(b).upperY;
            }
            return a._scaleModel._value(value);
        }
        /// <summary>
        /// Screen y grows downward, so the y difference is flipped before atan2, and the result is
        /// wrapped into [0, 2π). The mapping then measures clockwise from the top in [1.5π, 3.5π):
        /// straight up gives 3.5π, right gives 2π, down 2.5π and left 3π, while a point just
        /// clockwise of the top lands just above 1.5π.
        /// </summary>
        private double _getPointAngle(double a, double b, IPoint c)
        {
            double r = (GrapeCity.DataVisualization.TypeScript.Math.atan2(b - c.y, c.x - a) + 2.0 * GrapeCity.DataVisualization.TypeScript.Math.PI) % (2.0 * GrapeCity.DataVisualization.TypeScript.Math.PI);
            return r < GrapeCity.DataVisualization.TypeScript.Math.PI / 2.0 ? GrapeCity.DataVisualization.TypeScript.Math.PI * 2.0 - r : GrapeCity.DataVisualization.TypeScript.Math.PI * 4.0 - r;
        }
        /// <summary>
        /// All three converters map a data point to a pixel point the same way; the step style only
        /// affects the interpolation that comes before.
        /// </summary>
        private IPoint _convertStepLeftPoint(IPoint a) { return _getCartesianGroupView()._getDataPointAxisValue(a.x, a.y); }
        private IPoint _convertStepCenterPoint(IPoint a) { return _getCartesianGroupView()._getDataPointAxisValue(a.x, a.y); }
        private IPoint _convertStepRightPoint(IPoint a) { return _getCartesianGroupView()._getDataPointAxisValue(a.x, a.y); }
    }
}
