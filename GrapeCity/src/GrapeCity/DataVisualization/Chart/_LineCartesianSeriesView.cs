/*
 * Draws a cartesian line series and answers hit tests against the same geometry. During layout the
 * viewport point views are split into connected runs, each point gets its plotted coordinate, and
 * the runs are stored as series segments. Drawing goes through the displayable pipeline, which
 * holds only this view; `_draw` then splits each run into styled line segments and turns them into
 * straight, spline, Bezier or step polylines according to the line aspect. Hit testing, tooltip
 * lookup, shape export and segment lookup rebuild those polylines from the stored segments on
 * every call, so they see whatever the last layout produced.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ISymbolCartesianPointView>, ILineCartesianSeriesView, ICartesianSeriesView, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, IDisplayable, ILineAreaSeriesConfig, ISeriesConfig, IQueryShowTooltipModel, IShowTooltipModel
    {
        /// <summary>
        /// Connected runs of points from the last layout, replaced as a whole by
        /// BuildSeriesSegments. It starts empty, so drawing or hit testing before the first layout
        /// finds no shapes.
        /// </summary>
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISeriesSegment> seriesSegments;
        private readonly GrapeCity.DataVisualization.Chart.ILineSegmentsBuilder<GrapeCity.DataVisualization.Chart.ISymbolPoint, GrapeCity.DataVisualization.Chart.ILineSegment> lineSegmentsBuilder;
        private readonly GrapeCity.DataVisualization.Chart.DisplayablePipeLine displayablePipeLine;
        /// <summary>
        /// Null until the setter is used. After that the stored value wins over the plot
        /// configuration.
        /// </summary>
        private System.Nullable<GrapeCity.DataVisualization.Options.LineAspect> lineAspectOverride;

        public GrapeCity.DataVisualization.Options.LineAspect lineAspect
        {
            get
            {
                // Falls back to the plot definition's lineAspect while no override is set, so a
                // change in the plot configuration is picked up until an override is assigned.
                return this.lineAspectOverride == null ? this._getDefinition()._plotConfigOption.lineAspect : this.lineAspectOverride.Value;
            }
            set
            {
                this.lineAspectOverride = value;
            }
        }
        public override IQueryInterface queryInterface(string name)
        {
            // Callers that ask for "IDisplayablePipeLine" get the pipeline that wraps this view.
            // Every other name goes to the base lookup.
            return (name == "IDisplayablePipeLine") ? this.displayablePipeLine : base.queryInterface(name);
        }
        public void _renderSeriesSegments(IRender render, IRenderContext context, System.Collections.Generic.List<ISeriesSegment> seriesLines)
        {
            // Series-level styling is applied in this order: default style, then series color,
            // then data point style. Each DrawSegment call then layers per-segment stroke settings
            // on top inside its own transform bracket.
            _StyleUtility._applyStyle(render, this._defaultStyle());
            this._applyColor(render);
            this._applyDataPointStyle(render, context);
            // The fill is cleared so closed paths drawn with drawPolygon show only their outline,
            // like open lines.
            render.fill = _CssColor.NoneColor();
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<GrapeCity.DataVisualization.Chart.ISeriesSegment>(seriesLines, segment => this.DrawSegment(render, context, segment));
        }
        private void DrawSegment(IRender render, IRenderContext context, GrapeCity.DataVisualization.Chart.ISeriesSegment segment)
        {
            // A single series segment can yield several line segments, each with its own _style.
            // The aspect is passed here and reused below, so the builder and the shape agree on
            // curve type.
            var lineSegments = this.lineSegmentsBuilder._buildLineSegments(segment._pointViews, this.lineAspect);
            var aspect = this.lineAspect;
            for (int i = 0; i < lineSegments.Count; i++)
            {
                var lineSegment = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ILineSegment>(lineSegments, i);
                var shape = this.BuildPolylineShape(aspect, lineSegment);
                // Begin and restore bracket each line segment, so one segment's stroke overrides
                // do not leak into the next.
                render.beginTransform();
                this.ApplySegmentStyle(render, lineSegment._style);
                this._applyDataPointStyleContext(render, context);
                // Curve builders may yield null entries, so those are filtered out. A shape needs
                // at least two remaining points to be drawn at all.
                var points = GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<GrapeCity.DataVisualization.Chart.IPoint>(_ShapeUtil._getShapePoints(shape), point => point != null);
                if (points.Count > 1)
                {
                    var xs = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, GrapeCity.DataVisualization.Chart.IPoint>(points, point => point.x);
                    var ys = GrapeCity.DataVisualization.TypeScript.ArrayExtension.map<double, GrapeCity.DataVisualization.Chart.IPoint>(points, point => point.y);
                    var first = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.IPoint>(points, 0);
                    var last = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.IPoint>(points, points.Count - 1);
                    // A path whose last point equals its first, such as one closed by
                    // SplitIntoSegments appending the first point view, is drawn as a polygon. Any
                    // other path is drawn as an open line.
                    if (first.equalsWith(last))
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
        }
        /// <summary>
        /// Flattens shapes in the same order DrawSegment draws them: segment by segment, then line
        /// segment by line segment. _findSegment relies on this order when it accumulates point
        /// offsets.
        /// </summary>
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPolylineShape> BuildPolylineShapes(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISeriesSegment> segments, GrapeCity.DataVisualization.Options.LineAspect aspect)
        {
            var shapes = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPolylineShape>();
            for (int i = 0; i < segments.Count; i++)
            {
                var lineSegments = this.lineSegmentsBuilder._buildLineSegments(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ISeriesSegment>(segments, i)._pointViews, aspect);
                for (int j = 0; j < lineSegments.Count; j++)
                {
                    var shape = this.BuildPolylineShape(aspect, GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ILineSegment>(lineSegments, j));
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.IPolylineShape>(shapes, new GrapeCity.DataVisualization.Chart.IPolylineShape[]{shape});
                }
            }
            return shapes;
        }
        private GrapeCity.DataVisualization.Chart.IPolylineShape BuildPolylineShape(GrapeCity.DataVisualization.Options.LineAspect aspect, GrapeCity.DataVisualization.Chart.ILineSegment segment)
        {
            // Points with a missing or NaN coordinate are dropped here, so the shape joins their
            // neighbors directly instead of breaking.
            var points = this.ToPoints(segment._symbolPoints);
            if (aspect == GrapeCity.DataVisualization.Options.LineAspect.Default)
            {
                return new _PolylineShape(points, null);
            }
            if (aspect == GrapeCity.DataVisualization.Options.LineAspect.Spline)
            {
                // Spline and Bezier builders receive the points just outside the segment, or null
                // when there is none or its coordinate is missing or NaN.
                var previous = segment._prePoint == null ? null : this.CreatePoint(segment._prePoint._getX(), segment._prePoint._getY());
                var next = segment._nextPoint == null ? null : this.CreatePoint(segment._nextPoint._getX(), segment._nextPoint._getY());
                return _SplineLineShapeBuilder._defaultBuilder._buildSplineLineShape(points, previous, next);
            }
            if (aspect == GrapeCity.DataVisualization.Options.LineAspect.BezierCurve)
            {
                var previous = segment._prePoint == null ? null : this.CreatePoint(segment._prePoint._getX(), segment._prePoint._getY());
                var next = segment._nextPoint == null ? null : this.CreatePoint(segment._nextPoint._getX(), segment._nextPoint._getY());
                return _BezierLineShapeBuilder._defaultBuilder._buildBezierLineShape(points, previous, next);
            }
            // Every aspect other than Default, Spline and BezierCurve is drawn as a step line. The
            // first symbol point decides between the radial and the plain step builder, and only
            // the radial one receives a center.
            var firstPoint = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ISymbolPoint>(segment._symbolPoints, 0);
            bool isRadial = this.IsRadialSymbolPoint(firstPoint);
            bool swapAxes = this._swapAxes();
            if (isRadial)
            {
                var radialPoint = firstPoint as IRadialSymbolPoint;
                return _RadialStepLineShapeBuilder._defaultBuilder._buildStepLineShape(points, aspect, swapAxes, radialPoint._radialCenterX, radialPoint._radialCenterY);
            }
            return _StepLineShapeBuilder._defaultBuilder._buildStepLineShape(points, aspect, swapAxes);
        }
        private GrapeCity.DataVisualization.Chart.IPoint CreatePoint(System.Nullable<double> x, System.Nullable<double> y)
        {
            // Returns null instead of a point when either coordinate is absent or NaN. Callers
            // treat null as a point to skip.
            if (!x.HasValue || !y.HasValue)
            {
                return null;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x) || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(y))
            {
                return null;
            }
            return new Point(x.Value, y.Value);
        }
        private bool IsRadialSymbolPoint(GrapeCity.DataVisualization.Chart.ISymbolPoint symbolPoint)
        {
            return symbolPoint is IRadialSymbolPoint;
        }
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> ToPoints(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISymbolPoint> symbolPoints)
        {
            var points = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint>();
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<GrapeCity.DataVisualization.Chart.ISymbolPoint>(symbolPoints, symbolPoint =>
            {
                var point = this.CreatePoint(symbolPoint._getX(), symbolPoint._getY());
                if (point != null)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.IPoint>(points, new GrapeCity.DataVisualization.Chart.IPoint[]{point});
                }
            });
            return points;
        }
        public void _draw(IRender render, IRenderContext context)
        {
            this._renderSeriesSegments(render, context, this.seriesSegments);
        }
        /// <summary>
        /// Returns true when any shape reports that it contains the point. With no shapes it
        /// returns false.
        /// </summary>
        public bool _contains(GrapeCity.DataVisualization.Chart.IPoint point)
        {
            // Uses the area test _shapeContainsPoint, unlike contains and _hitTest, which test the
            // stroke. The loop does not stop at a hit; it only records whether any shape matched.
            bool result = false;
            foreach (var shape in this.BuildPolylineShapes(this.seriesSegments, this.lineAspect))
            {
                if (_ShapeUtil._shapeContainsPoint(shape, point))
                {
                    result = true;
                }
            }
            return result;
        }
        public bool _cutOff()
        {
            return false;
        }
        public override System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IShape> _shapes()
        {
            var shapes = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IShape>();
            foreach (var item in this.BuildPolylineShapes(this.seriesSegments, this.lineAspect))
            {
                // Shapes are rebuilt from the current segments on each call, and clones of them
                // are returned.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.IShape>(shapes, new GrapeCity.DataVisualization.Chart.IShape[]{item.clone()});
            }
            return shapes;
        }
        public System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISeriesSegment> _getSeriesSegments()
        {
            return this.seriesSegments;
        }
        public void _setSeriesSegments(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISeriesSegment> value)
        {
            this.seriesSegments = value;
        }
        public _LineCartesianSeriesView(GrapeCity.DataVisualization.Chart.ICartesianGroupView ownerView, GrapeCity.DataVisualization.Chart.ICartesianSeriesDataModel data)
            : base(ownerView, data)
        {
            this.lineAspectOverride = null;
            this.seriesSegments = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISeriesSegment>();
            this.lineSegmentsBuilder = new _LineSegmentsBuilder();
            this.displayablePipeLine = new GrapeCity.DataVisualization.Chart.DisplayablePipeLine(new IDisplayable[]{this});
        }
        protected override GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView _createCartesianPointView(GrapeCity.DataVisualization.Chart.ICartesianSeriesView seriesView, GrapeCity.DataVisualization.Chart.ICartesianPointDataModel data)
        {
            var axisMode = this._getAxisMode();
            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Cartesian)
            {
                // The view type follows the axis mode: Cartesian and Radial have their own views,
                // and any other mode gets the polygonal view. The count of point views seriesView
                // already holds is passed as the new view's index.
                return new _XySymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
            }
            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial)
            {
                return new _RadialSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
            }
            return new _PolygonalSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // Segments are rebuilt after the base layout on every layout pass. Drawing and all hit
            // queries then use this list until the next layout.
            this.BuildSeriesSegments();
        }
        protected override void _applyColor(GrapeCity.DataVisualization.Chart.IStyle style)
        {
            var dataModel = this._getCartesianSeriesDataModel();
            var groupView = this._ownerView;
            // Each later source overrides the stroke set by an earlier one: palette default, then
            // series color, then the gradient, then a plot color policy.
            var defaultColor = this._getDefinition()._paletteColorProvider._defaultColor();
            if (defaultColor != null)
            {
                style.stroke = defaultColor;
            }
            var seriesColor = this.color;
            if (seriesColor != null)
            {
                style.stroke = seriesColor;
            }
            if (dataModel._getGradientColorScale() != null)
            {
                // The gradient spans the smallest to largest upperY among non-null point views
                // with a usable value. For example, values 2, 7 and 5 give min 2 and max 7. If no
                // point qualifies, the starting extremes are passed on unchanged.
                double max = double.MinValue;
                double min = double.MaxValue;
                foreach (var pointView in this._pointViews)
                {
                    if (pointView == null)
                    {
                        continue;
                    }
                    var range = groupView._getYScaleValue(pointView);
                    var upperY = range.upperY;
                    if (!upperY.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(range.upperY))
                    {
                        continue;
                    }
                    if (upperY.Value > max)
                    {
                        max = upperY.Value;
                    }
                    if (upperY.Value < min)
                    {
                        min = upperY.Value;
                    }
                }
                style.stroke = _LinearGradientColor._fromDegree(360d, dataModel._getGradientColorScale()._calculateColorStopsOfRange(min, max));
            }
            var plotView = this._getPlotView();
            var colorPolicy = _BuildInPlotColorPolicyBuilderCollection._defaultBuilders()._plotColorPolicy(plotView, plotView._getDefinition()._plotConfigOption.plugins, plotView._getDefinition()._pluginCollection);
            // With no color policy, the stroke chosen above stands.
            if (colorPolicy == null)
            {
                return;
            }
            var policyColor = colorPolicy._buildColor(this);
            if (policyColor != null)
            {
                style.stroke = policyColor;
            }
        }
        protected override void _drawView(GrapeCity.DataVisualization.Chart.IRender render, GrapeCity.DataVisualization.Chart.IRenderContext context)
        {
            render.beginTransform();
            // Flushing the pipeline inside a transform bracket keeps any render state the series
            // sets from reaching later views.
            this.displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }
        public override GrapeCity.DataVisualization.Chart.HitTestResult _hitTest(GrapeCity.DataVisualization.Chart.IPoint point, int currentZLevel, GrapeCity.DataVisualization.Chart.IPrediction<GrapeCity.DataVisualization.Chart.HitTestResult> prediction)
        {
            // Only the view on the current z-level answers here. Every other view returns null
            // without consulting the base.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            var rectangle = this._rectangle();
            if (rectangle == null || !rectangle.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }
            // Outside the view rectangle, or with no shapes, the base hit test decides. Inside it,
            // the first shape whose stroke contains the point produces a Series result.
            var shapes = this.BuildPolylineShapes(this.seriesSegments, this.lineAspect);
            if (shapes == null || shapes.Count <= 0)
            {
                return base._hitTest(point, currentZLevel, prediction);
            }
            foreach (var shape in shapes)
            {
                if (shape == null || !_ShapeUtil._shapeStrokeContainsPoint(shape, point))
                {
                    continue;
                }
                var result = new GrapeCity.DataVisualization.Chart.HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.Series, null);
                if (prediction == null || prediction.predicate(result))
                {
                    return result;
                }
                // If the prediction rejects the first stroke hit, null is returned at once.
                // Neither later shapes nor the base hit test are tried.
                return null;
            }
            return base._hitTest(point, currentZLevel, prediction);
        }
        private System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>> SplitIntoSegments(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView> pointViews)
        {
            if (pointViews.Count <= 0)
            {
                return new System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>();
            }
            // The list is copied first, so appending the closing point does not change the
            // caller's list.
            pointViews = GrapeCity.DataVisualization.TypeScript.ArrayExtension.slice<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews);
            if (this.ShouldClosePath())
            {
                // Appending the first point view makes the last run end where the path started,
                // which DrawSegment then draws as a polygon.
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews, new GrapeCity.DataVisualization.Chart.ICartesianPointView[]{GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews, 0)});
            }
            var segments = new System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>();
            int count = pointViews.Count;
            int segmentIndex = 0;
            for (int i = 0; i < count; i++)
            {
                var pointView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews, i);
                var xValue = this._getCartesianGroupView()._getXScaleValue(pointView);
                // Points without an x scale value or filtered as Empty are skipped. They neither
                // join a run nor start a new one.
                if (!xValue.HasValue)
                {
                    continue;
                }
                if (pointView._dataScaleFilteredType == GrapeCity.DataVisualization.Chart._DataScaleFilteredType.Empty)
                {
                    continue;
                }
                // segmentIndex is never more than one past the last run. A new run is created only
                // when a kept point arrives for it, so no empty runs appear.
                if (segments.Count == segmentIndex)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>(segments, new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>[]{new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>()});
                }
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.ICartesianPointView>(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>(segments, segmentIndex), new GrapeCity.DataVisualization.Chart.ICartesianPointView[]{pointView});
                if (i >= count - 1)
                {
                    continue;
                }
                var nextPointView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews, i + 1);
                // The break is decided against the raw next point, even if that point is skipped
                // later. For example, A, B, C, D with B and C not connected gives runs [A, B] and
                // [C, D].
                if (!this._getConnectedStatus(pointView, nextPointView))
                {
                    segmentIndex++;
                }
            }
            return segments;
        }
        private void BuildSeriesSegments()
        {
            this.seriesSegments = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISeriesSegment>();
            var pointGroups = this.SplitIntoSegments(this._viewportPointViews());
            for (int i = 0; i < pointGroups.Count; i++)
            {
                // Each point view serves as its own symbol point, after its plotted coordinate has
                // been stored on it.
                var pointViews = GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView>(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>(pointGroups, i));
                var symbolPoints = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ISymbolPoint>();
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView>(pointViews, pointView =>
                {
                    var coordinate = this.GetCoordinate(pointView);
                    // The coordinate may be null when upperY is missing or NaN. ToPoints later
                    // drops such points from the shapes.
                    pointView._setCoordinateValue(coordinate);
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.ISymbolPoint>(symbolPoints, new GrapeCity.DataVisualization.Chart.ISymbolPoint[]{pointView});
                });
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<GrapeCity.DataVisualization.Chart.ISeriesSegment>(this.seriesSegments, new GrapeCity.DataVisualization.Chart.ISeriesSegment[]{new GrapeCity.DataVisualization.Chart._SeriesSegment<GrapeCity.DataVisualization.Chart.ISymbolPoint>(symbolPoints)});
            }
        }
        private GrapeCity.DataVisualization.Chart.IPoint GetCoordinate(GrapeCity.DataVisualization.Chart.ISymbolCartesianPointView pointView)
        {
            var groupView = this._getCartesianGroupView();
            var xValue = groupView._getXScaleValue(pointView);
            var yRange = groupView._getYScaleValue(pointView);
            // The upper end of the y range is used as the plotted y. The x value is not checked
            // here because SplitIntoSegments already skipped points without one.
            var upperY = yRange.upperY;
            if (!upperY.HasValue)
            {
                return null;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yRange.upperY))
            {
                return null;
            }
            return groupView._getDataPointAxisValue(xValue, yRange.upperY);
        }
        /// <summary>
        /// A path is closed only for non-Cartesian axis modes with a category X dimension, when the
        /// plot is not stacked and _canAppendPointView allows it.
        /// </summary>
        private bool ShouldClosePath()
        {
            var plotView = this._ownerView._getCartesianPlotView();
            if (this._getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian)
            {
                return false;
            }
            if (!(this._dataModel._group().X() is GrapeCity.DataVisualization.Chart.ICategoryDimension))
            {
                return false;
            }
            if (plotView._isStack())
            {
                return false;
            }
            return this._canAppendPointView();
        }
        private void ApplySegmentStyle(GrapeCity.DataVisualization.Chart.IStyle target, GrapeCity.DataVisualization.Chart.IStyle source)
        {
            // Only stroke settings that the segment style actually sets are copied. Everything
            // else keeps the series-level value applied earlier.
            if (source.strokeWidth.HasValue)
            {
                target.strokeWidth = source.strokeWidth;
            }
            if (source.strokeOpacity.HasValue)
            {
                target.strokeOpacity = source.strokeOpacity;
            }
            if (source.stroke != null)
            {
                target.stroke = source.stroke;
            }
            if (source.strokeDasharray != null)
            {
                target.strokeDasharray = source.strokeDasharray;
            }
        }
        public GrapeCity.DataVisualization.Chart.IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            // Tooltip lookup uses the stroke test, so only a point on a drawn line returns this
            // view.
            if (this.contains(new Point(x, y)))
            {
                return this;
            }
            return null;
        }
        public bool contains(GrapeCity.DataVisualization.Chart.IPoint point)
        {
            foreach (var shape in this.BuildPolylineShapes(this.seriesSegments, this.lineAspect))
            {
                if (shape != null && _ShapeUtil._shapeStrokeContainsPoint(shape, point))
                {
                    return true;
                }
            }
            return false;
        }
        public GrapeCity.DataVisualization.Chart.ITooltipContent _tooltipContent()
        {
            // No tooltip content is built by this view.
            return null;
        }
        public GrapeCity.DataVisualization.Chart.IShapeSegment _findSegment(GrapeCity.DataVisualization.Chart.IPoint point)
        {
            // offset turns a shape-local edge index into an index into the viewport point views.
            // It grows by each shape's _segmentLength, plus one more when the next shape is not
            // connected to the current one.
            double offset = 0d;
            var shapes = this.BuildPolylineShapes(this.seriesSegments, this.lineAspect);
            for (int i = 0; i < shapes.Count; i++)
            {
                var shape = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.IPolylineShape>(shapes, i);
                if (!(shape is GrapeCity.DataVisualization.Chart.ISegmentHittestShape))
                {
                    continue;
                }
                var hittestShape = shape as GrapeCity.DataVisualization.Chart.ISegmentHittestShape;
                double index = hittestShape._hittest(point);
                // A return of -1 means this shape was missed. For example, if a first unconnected
                // shape has _segmentLength 3 and the second shape reports index 1, the result
                // pairs point views 5 and 6.
                if (index != -1d)
                {
                    var pointViews = this._viewportPointViews();
                    var start = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews, offset + index);
                    // The end index wraps modulo the point count, so a hit on a closing edge pairs
                    // the last point view with the first.
                    var end = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.ICartesianPointView>(pointViews, (offset + index + 1d) % pointViews.Count);
                    return new _ShapeSegment(start, end);
                }
                offset += hittestShape._segmentLength;
                if (i + 1 >= shapes.Count)
                {
                    continue;
                }
                var nextShape = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<GrapeCity.DataVisualization.Chart.IPolylineShape>(shapes, i + 1);
                if (nextShape is GrapeCity.DataVisualization.Chart.ISegmentHittestShape && !hittestShape._isConnect(nextShape as GrapeCity.DataVisualization.Chart.ISegmentHittestShape))
                {
                    offset++;
                }
            }
            return null;
        }
    }
}
