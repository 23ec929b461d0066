/*
 * Draws a parallel-plot series as connecting lines between its point views, and hit-tests those
 * lines. Layout drops filtered points, splits the rest into runs wherever two neighbours are not
 * connected under the plot's showNulls and showNaNs options, and stores each run as a series
 * segment. Drawing sets the series stroke, turns each segment into line segments, and turns each
 * line segment into a polyline shape according to the line aspect. Hit testing rebuilds the same
 * shapes lazily from the stored segments, so it gives results only after layout has filled them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Chart.Models;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.Core.Shape;
    using System.Collections.Generic;

    /// <summary>
    /// Generic base for line series in a parallel plot; the point views serve both as symbol points
    /// for the line builders and as the values that decide where lines break.
    /// </summary>
    public abstract class _LineParalleSeriesView<TOwnerView, TPointView, TSeriesDataModel>
        : _BaseParallelSeriesView<TOwnerView, TPointView, TSeriesDataModel>, ILineParalleSeriesView, ILineAreaSeriesConfig
        where TOwnerView : IParallelPlotView
        where TPointView : ISymbolParallelPointView
        where TSeriesDataModel : IParallelSeriesDataModel
    {
        /// <summary>
        /// Runs of connected symbol points made by _layoutContent and read by both _drawView and
        /// getLineShapes.
        /// </summary>
        private List<ISeriesSegment> seriesSegments = new List<ISeriesSegment>();

        /// <summary>
        /// Hit-test cache filled lazily by getLineShapes; it is only built while empty and is
        /// replaced when layout rebuilds seriesSegments.
        /// </summary>
        private List<IPolylineShape> lineShapes = new List<IPolylineShape>();

        /// <summary>
        /// Null means no aspect was set on this series, so the lineAspect getter falls back to the
        /// plot config option.
        /// </summary>
        private LineAspect? lineAspectValue = default(LineAspect?);

        /// <summary>
        /// One builder is used for drawing and for hit testing, so both split a series segment into
        /// the same line segments.
        /// </summary>
        private readonly ILineSegmentsBuilder<ISymbolPoint, ILineSegment> lineSegmentsBuilder = new _LineSegmentsBuilder();

        public _LineParalleSeriesView(TOwnerView plotView, TSeriesDataModel series) : base(plotView, series)
        {
        }

        protected IStyle _defaultStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // Both lists are replaced together; if lineShapes kept the previous layout's shapes,
            // hit testing would keep using them, because getLineShapes rebuilds only an empty
            // cache.
            this.seriesSegments = new List<ISeriesSegment>();
            this.lineShapes = new List<IPolylineShape>();
            // Filtered points are removed before grouping, so they never split a run; the points
            // on either side of them are tested against each other.
            List<TPointView> pointViews = this._pointViews.FindAll((pointView) => !pointView._isFiltered());
            List<List<TPointView>> shapePointViews = this._buildShapePointViews(pointViews);
            if (shapePointViews.Count > 0)
            {
                foreach (List<TPointView> groupPointViews in shapePointViews)
                {
                    List<ISymbolParallelPointView> symbolPointViews = groupPointViews.ConvertAll<ISymbolParallelPointView>((pointView) => pointView);
                    List<ISymbolPoint> symbolPoints = new List<ISymbolPoint>();
                    symbolPointViews.ForEach((symbolPointView) =>
                    {
                        // The location, which may be null, is stored as the point's coordinate
                        // value, and the view itself becomes the symbol point added to the
                        // segment.
                        IPoint location = symbolPointView._getLocation() != null ? symbolPointView._getLocation() : null;
                        symbolPointView._setCoordinateValue(location);
                        symbolPoints.Add(symbolPointView);
                    });
                    this.seriesSegments.Add(
                        new _SeriesSegment<ISymbolPoint>(symbolPoints)
                    );
                }
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            this._renderConnectingLines(render, context, this.seriesSegments);
        }

        /// <summary>
        /// Splits the points into runs of neighbours that _getConnectedStatus joins. With values
        /// [1, null, 3, 4] and showNulls at its default, the pairs (1, null) and (null, 3) break,
        /// so the result is [1], [null], [3, 4]. A null point therefore stays as its own
        /// single-point group. Empty input gives an empty list.
        /// </summary>
        protected List<List<TPointView>> _buildShapePointViews(List<TPointView> pointViews)
        {
            if (pointViews.Count == 0)
            {
                return new List<List<TPointView>>();
            }

            List<List<TPointView>> shapePointViews = new List<List<TPointView>>();
            int count = pointViews.Count;
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                TPointView pointView = pointViews[i];
                // A new group is opened only when j has just moved past the last group after a
                // break.
                if (shapePointViews.Count == j)
                {
                    shapePointViews.Add(new List<TPointView>());
                }
                shapePointViews[j].Add(pointView);
                if (i < count - 1)
                {
                    TPointView nextPointView = pointViews[i + 1];
                    if (!this._getConnectedStatus(pointView, nextPointView))
                    {
                        j++;
                    }
                }
            }
            return shapePointViews;
        }

        /// <summary>
        /// When both showNulls and showNaNs differ from the default enum value, every pair is
        /// connected. Otherwise a pair breaks if either value is null while showNulls is the
        /// default, or is NaN while showNaNs is the default.
        /// </summary>
        protected bool _getConnectedStatus(TPointView pointView, TPointView nextPointView)
        {
            IPlotConfigOption plotConfigOption = this._getPlotView()._getDefinition()._plotConfigOption;
            ShowNulls showNulls = plotConfigOption.showNulls;
            ShowNulls showNaNs = plotConfigOption.showNaNs;
            if (showNulls != default(ShowNulls) && showNaNs != default(ShowNulls))
            {
                return true;
            }
            List<double?> values = new List<double?>();
            values.Add(pointView._getValue()._value());
            values.Add(nextPointView._getValue()._value());
            foreach (double? value in values)
            {
                if (!value.HasValue && showNulls == default(ShowNulls))
                {
                    return false;
                }
                if (Functions.isNaN(value) && showNaNs == default(ShowNulls))
                {
                    return false;
                }
            }
            return true;
        }

        protected void _applyConnectingLineStyle(IStyle style, IStyle shapeStyle)
        {
            _StyleUtility._applyStrokeStyle(style, shapeStyle);
        }

        protected override void _applyDefaultStyle(IStyle style)
        {
            _StyleUtility._applyStyle(style, this._defaultStyle());
        }

        /// <summary>
        /// The stroke colour is set in order of precedence: the palette default first, then the
        /// series colour, then a gradient if the data model has one, each later step overwriting
        /// the earlier one.
        /// </summary>
        protected override void _applyColor(IStyle style)
        {
            IPaletteColorProvider paletteColorProvider = this._getDefinition()._paletteColorProvider;
            IColor defaultColor = paletteColorProvider._defaultColor();
            if (defaultColor != null)
            {
                style.stroke = defaultColor;
            }
            IColor seriesColor = this.color;
            if (seriesColor != null)
            {
                style.stroke = seriesColor;
            }
            TSeriesDataModel dataModel = this._dataModel;
            ILinearGradientColorScale gradientColorScale = dataModel._getGradientColorScale();
            if (gradientColorScale == null)
            {
                return;
            }
            // The range covers every point view, filtered ones included, and skips null and NaN
            // values. For example, [2, NaN, 7, null] gives min 2 and max 7. If no value qualifies,
            // the starting MaxValue and MinValue are passed to the scale unchanged.
            double max = double.MinValue;
            double min = double.MaxValue;
            foreach (TPointView pointView in this._pointViews)
            {
                double? value = pointView._getValue()._value();
                if (!value.HasValue || Functions.isNaN(value))
                {
                    continue;
                }
                if (value.Value > max)
                {
                    max = value.Value;
                }
                if (value.Value < min)
                {
                    min = value.Value;
                }
            }
            style.stroke = _LinearGradientColor._fromDegree(360d, gradientColorScale._calculateColorStopsOfRange(min, max));
        }

        /// <summary>
        /// Answers only at this view's z-level. The bounding rectangle is checked first so that
        /// strokes are tested only for points inside it. The first stroke that contains the point
        /// decides the result: the series hit is returned if there is no prediction or the
        /// predicate accepts it, and otherwise null is returned without asking the base class.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            IRectangle rectangle = this._rectangle();
            if (rectangle != null && rectangle.contains(point))
            {
                foreach (IPolylineShape shape in this.getLineShapes())
                {
                    if (shape != null && _ShapeUtil._shapeStrokeContainsPoint(shape, point))
                    {
                        HitTestResult hitTestResult = new HitTestResult(point, this, this, ElementType.Series, null);
                        if (prediction == null)
                        {
                            return hitTestResult;
                        }
                        if (prediction.predicate(hitTestResult))
                        {
                            return hitTestResult;
                        }
                        return null;
                    }
                }
            }
            // Reached when the point misses every line, and also when the rectangle is null or
            // does not contain the point.
            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// The outer transform holds the series-wide style: the defaults, the colour and the data
        /// point style. Each line segment gets a nested transform for its own stroke overrides, and
        /// that transform is restored after the segment, so one segment's style never carries into
        /// the next.
        /// </summary>
        public void _renderConnectingLines(IRender render, IRenderContext context, List<ISeriesSegment> seriesLines)
        {
            render.beginTransform();
            this._applyDefaultStyle(render);
            this._applyColor(render);
            this._applyDataPointStyle(render);

            LineAspect lineAspect = this.lineAspect;
            foreach (ISeriesSegment seriesLine in seriesLines)
            {
                List<ILineSegment> lineSegments = this.lineSegmentsBuilder._buildLineSegments(seriesLine._pointViews, lineAspect);
                for (int i = 0; i < lineSegments.Count; i++)
                {
                    ILineSegment lineSegment = lineSegments[i];
                    IPolylineShape polylineShape = this._buildLineAspectLineShape(lineAspect, lineSegment);
                    render.beginTransform();
                    this.applyStrokeStyle(render, lineSegment._style);
                    this._applyDataPointStyleContext(render, context);

                    // Null points are dropped. A shape with fewer than two points draws nothing,
                    // and a shape whose first and last points are equal is drawn as a polygon
                    // rather than as open lines.
                    List<IPoint> points = _ShapeUtil._getShapePoints(polylineShape).FindAll((point) => point != null);
                    if (points.Count > 1)
                    {
                        List<double> xValues = points.ConvertAll((p) => p.x);
                        List<double> yValues = points.ConvertAll((p) => p.y);
                        if (points[0].equalsWith(points[points.Count - 1]))
                        {
                            render.drawPolygon(xValues, yValues, null, null);
                        }
                        else
                        {
                            render.drawLines(xValues, yValues, null, null);
                        }
                    }

                    render.restoreTransform();
                }
            }
            render.restoreTransform();
        }

        /// <summary>
        /// A value set on this series takes priority. Until one is set, the plot config is read
        /// again on every call, so changes to the config take effect at the next layout or draw.
        /// </summary>
        public LineAspect lineAspect
        {
            get
            {
                if (!this.lineAspectValue.HasValue)
                {
                    return this._getDefinition()._plotConfigOption.lineAspect;
                }
                return this.lineAspectValue.Value;
            }
            set
            {
                this.lineAspectValue = value;
            }
        }

        /// <summary>
        /// Copies only the stroke properties the source actually sets, so properties a segment
        /// leaves unset keep the series-level values applied earlier.
        /// </summary>
        private void applyStrokeStyle(IStyle target, IStyle source)
        {
            if (source.stroke != null)
            {
                target.stroke = source.stroke;
            }
            double? strokeWidth = source.strokeWidth;
            if (strokeWidth.HasValue)
            {
                target.strokeWidth = source.strokeWidth;
            }
            double? strokeOpacity = source.strokeOpacity;
            if (strokeOpacity.HasValue)
            {
                target.strokeOpacity = source.strokeOpacity;
            }
            if (source.strokeDasharray != null)
            {
                target.strokeDasharray = source.strokeDasharray;
            }
        }

        /// <summary>
        /// Builds shapes the same way _renderConnectingLines does, but only when the cache is
        /// empty. If the segments produce no shapes, the cache stays empty and the build is
        /// repeated on every call.
        /// </summary>
        private List<IPolylineShape> getLineShapes()
        {
            if (this.lineShapes.Count == 0)
            {
                LineAspect lineAspect = this.lineAspect;
                for (int i = 0; i < this.seriesSegments.Count; i++)
                {
                    List<ILineSegment> lineSegments = this.lineSegmentsBuilder._buildLineSegments(this.seriesSegments[i]._pointViews, lineAspect);
                    for (int j = 0; j < lineSegments.Count; j++)
                    {
                        IPolylineShape polylineShape = this._buildLineAspectLineShape(lineAspect, lineSegments[j]);
                        this.lineShapes.Add(polylineShape);
                    }
                }
            }
            return this.lineShapes;
        }

        /// <summary>
        /// The default aspect gives a straight polyline through the segment's valid points. Bezier
        /// and spline aspects also receive the points just before and after the segment, as null
        /// when they are absent or lack valid coordinates. Every other aspect is handed to the step
        /// builder together with swapAxes.
        /// </summary>
        protected virtual IPolylineShape _buildLineAspectLineShape(LineAspect lineAspect, ILineSegment lineSegment)
        {
            List<IPoint> points = this.toPoints(lineSegment._symbolPoints);
            if (lineAspect == default(LineAspect))
            {
                return new _PolylineShape(points, null);
            }
            IPoint point = lineSegment._prePoint == null ? null : this.toPoint(lineSegment._prePoint._getX(), lineSegment._prePoint._getY());
            IPoint point2 = lineSegment._nextPoint == null ? null : this.toPoint(lineSegment._nextPoint._getX(), lineSegment._nextPoint._getY());
            switch (lineAspect)
            {
                case LineAspect.BezierCurve:
                    {
                        IPolylineShape polylineShape = _BezierLineShapeBuilder._defaultBuilder._buildBezierLineShape(points, point, point2);
                        return polylineShape;
                    }
                case LineAspect.Spline:
                    {
                        IPolylineShape polylineShape2 = _SplineLineShapeBuilder._defaultBuilder._buildSplineLineShape(points, point, point2);
                        return polylineShape2;
                    }
            }
            bool swapAxes = this._getPlotView()._getDefinition()._plotConfigOption.swapAxes;
            IPolylineShape polylineShape3 = _StepLineShapeBuilder._defaultBuilder._buildStepLineShape(points, lineAspect, swapAxes);
            return polylineShape3;
        }

        /// <summary>
        /// Points with a missing or NaN coordinate are skipped, so the list can be shorter than
        /// symbolPoints.
        /// </summary>
        private List<IPoint> toPoints(List<ISymbolPoint> symbolPoints)
        {
            List<IPoint> list = new List<IPoint>();
            symbolPoints.ForEach((value) =>
            {
                IPoint point = this.toPoint(value._getX(), value._getY());
                if (point != null)
                {
                    list.Add(point);
                }
            });
            return list;
        }

        /// <summary>
        /// Returns null when either coordinate is missing or NaN, which lets callers drop the
        /// point.
        /// </summary>
        private IPoint toPoint(double? x, double? y)
        {
            if (!x.HasValue || !y.HasValue)
            {
                return null;
            }
            if (Functions.isNaN(x) || Functions.isNaN(y))
            {
                return null;
            }
            return new Point(x.Value, y.Value);
        }
    }
}
