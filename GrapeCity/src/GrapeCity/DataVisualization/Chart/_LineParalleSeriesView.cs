/*
 * Draws one parallel-plot series as connected lines. Layout drops filtered points and splits the
 * rest into runs, breaking a run wherever the plot's showNulls or showNaNs option is Gaps and a
 * neighbouring value is null or NaN. Drawing turns each run into line segments through the shared
 * builder, then into a polyline, spline, Bezier or step shape chosen by lineAspect. Hit testing
 * uses a separate shape cache that _shapes fills lazily and that each layout empties, so hit
 * results follow the latest layout. The stroke colour is the palette default, then the series
 * colour, then a gradient over the series' value range.
 */
#pragma warning disable 1591

namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;

    public abstract class _LineParalleSeriesView<TOwnerView, TPointView, TSeriesDataModel> : _BaseParallelSeriesView<TOwnerView, TPointView, TSeriesDataModel>, ILineParalleSeriesView where TOwnerView : IParallelPlotView where TPointView : ISymbolParallelPointView where TSeriesDataModel : IParallelSeriesDataModel
    {
        /// <summary>
        /// Runs of connected points rebuilt by each layout; drawing and the shape cache both read
        /// it.
        /// </summary>
        private List<ISeriesSegment> _pointViewsList;
        /// <summary>
        /// Shapes used only for hit testing; each layout replaces the list with an empty one and
        /// _shapes refills it on demand.
        /// </summary>
        private List<IPolylineShape> _shapeList;
        /// <summary>
        /// Per-series line aspect; null means the plot configuration's lineAspect applies.
        /// </summary>
        private LineAspect? _lineAspect = null;

        /// <summary>
        /// One builder serves both drawing and _shapes, so both split runs into segments the same
        /// way.
        /// </summary>
        private readonly ILineSegmentsBuilder<ISymbolPoint,ILineSegment> _lineSegmentsBuilder;

        public _LineParalleSeriesView(TOwnerView plotView, TSeriesDataModel series) : base(plotView, series)
        {
            _pointViewsList = new List<ISeriesSegment>();
            _shapeList = new List<IPolylineShape>();
            _lineSegmentsBuilder = new _LineSegmentsBuilder();
        }

        protected IStyle _defaultStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._layoutContent(render, rectangle, context);
            // New lists discard the previous layout's runs and cached shapes, which forces _shapes
            // to rebuild from the new runs.
            this._pointViewsList = new List<ISeriesSegment>();
            this._shapeList = new List<IPolylineShape>();
            // Filtered points are removed before runs are built, so their neighbours are compared
            // directly and the line passes across them.
            List<TPointView> filterResult = _pointViews.filter(pt => !(pt._isFiltered()));
            List<List<TPointView>> list = _buildShapePointViews(filterResult);
            // With no runs, drawing renders nothing and hit testing finds no shapes.
            if (list.Count <= 0)
            {
                return;
            }
            foreach (List<TPointView> item in list)
            {
                List<TPointView> itemConst = item;
                List<ISymbolParallelPointView> symbolPointViews = itemConst.map(pointView => (ISymbolParallelPointView)pointView);
                List<ISymbolPoint> points = new List<ISymbolPoint>();
                symbolPointViews.forEach((ISymbolParallelPointView pointView) =>
                {
                    // Stores the laid-out location as the point's coordinate value before it is
                    // passed on as an ISymbolPoint; with no location the value is default(IPoint),
                    // which is null for an interface.
                    pointView._setCoordinateValue((pointView._getLocation() == null)? default(IPoint) :pointView._getLocation());
                    ISymbolPoint symbolPiont = pointView;
                    points.push(symbolPiont);
                });
                // Each run becomes one series segment.
                this._pointViewsList.push(new _SeriesSegment<ISymbolPoint>(points));
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            _renderConnectingLines(render, context, this._pointViewsList);
        }

        /// <summary>
        /// Walks the points in order and appends each one to the current run; when a point is not
        /// connected to the next one, index moves on so the next point starts a new run. Example
        /// with showNulls Gaps and values 1, 5, null, 3: 1 and 5 are connected, 5 and null are not,
        /// and null and 3 are not, giving runs [1, 5], [null] and [3].
        /// </summary>
        protected List<List<TPointView>> _buildShapePointViews(List<TPointView> pointViews)
        {
            List<List<TPointView>> shapePointViews;
            int index, shapePointViewsLength;
            TPointView nextPointView, pointView;
            if (pointViews.Count == 0)
            {
                return new List<List<TPointView>>();
            }
            shapePointViews = new List<List<TPointView>>();
            shapePointViewsLength = pointViews.Count;
            index = 0;
            for (int i = 0; i < shapePointViewsLength; i++)
            {
                pointView = pointViews[i];
                // index grows by at most one per step, so at most one new run list is added before
                // it is used.
                if (shapePointViews.Count == index)
                {
                    shapePointViews.push(new List<TPointView>());
                }
                shapePointViews[index].push(pointView);
                // The last point has no successor, so no connection is checked for it.
                if (i < shapePointViewsLength - 1)
                {
                    nextPointView = pointViews[i + 1];
                    if (!_getConnectedStatus(pointView, nextPointView))
                    {
                        index++;
                    }
                }
            }
            return shapePointViews;
        }

        /// <summary>
        /// Two neighbours stay connected unless gaps are requested and one of their values is
        /// missing. showNulls governs null values and showNaNs governs NaN. If neither option is
        /// Gaps the result is always true. Example: with only showNulls set to Gaps, (2, NaN) is
        /// connected but (2, null) is not.
        /// </summary>
        protected bool _getConnectedStatus(TPointView pointView, TPointView nextPointView)
        {
            ShowNulls showNulls = _getPlotView()._getDefinition()._plotConfigOption.showNulls;
            ShowNulls showNaNs = _getPlotView()._getDefinition()._plotConfigOption.showNaNs;

            if (showNulls == ShowNulls.Gaps || showNaNs == ShowNulls.Gaps)
            {
                List<double?> values = new List<double?>();
                values.push<double?>(pointView._getValue()._value());
                values.push<double?>(nextPointView._getValue()._value());
                foreach (var value in values)
                {
                    if (value == null && showNulls == ShowNulls.Gaps)
                    {
                        return false;
                    }
                    if (Functions.isNaN(value) && showNaNs == ShowNulls.Gaps)
                    {
                        return false;
                    }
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
            _StyleUtility._applyStyle(style, _defaultStyle());
        }

        /// <summary>
        /// Each step can override the stroke set by the one before it: palette default, then series
        /// colour, then the gradient if the series has a gradient scale. The gradient range covers
        /// all point views, filtered ones included, skipping null and NaN values. Example: values
        /// 4, null, 9, 2 give min 2 and max 9. If every value is skipped, the range passed on stays
        /// (double.MaxValue, double.MinValue).
        /// </summary>
        protected override void _applyColor(IStyle style)
        {
            IColor defaultColor = _getDefinition()._paletteColorProvider._defaultColor();
            IColor color;
            ILinearGradientColorScale linearGradientColorScale;
            double valueMin, valueMax;
            if (defaultColor != null)
            {
                style.stroke = defaultColor;
            }
            color = this.color;
            if (color != null)
            {
                style.stroke = color;
            }
            var seriesDef = _dataModel;
            linearGradientColorScale = seriesDef._getGradientColorScale();
            if (linearGradientColorScale == null)
            {
                return;
            }

            valueMax = double.MinValue;
            valueMin = double.MaxValue;

            foreach (TPointView pointView in _pointViews)
            {
                double? value = pointView._getValue()._value();
                if (value == null || Functions.isNaN(value))
                {
                    continue;
                }
                if (value > valueMax)
                {
                    valueMax = (double)value;
                }
                if (value < valueMin)
                {
                    valueMin = (double)value;
                }
            }
            // Colour stops for the computed range are laid along a 360 degree linear gradient.
            style.stroke = _LinearGradientColor._fromDegree(360, linearGradientColorScale._calculateColorStopsOfRange(valueMin, valueMax));
        }


        /// <summary>
        /// Returns null on a different z-level. It defers to the base class when the point is
        /// outside the rectangle or hits no shape's stroke. The first shape whose stroke contains
        /// the point yields a Series result. If a prediction is given and rejects that result, null
        /// is returned without trying further shapes or the base class.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if (this._zLevel != currentZLevel)
            {
                return null;
            }
            IRectangle rectangle = _rectangle();
            if (rectangle == null || !rectangle.contains(point))
            {
                return base._hitTest(point, currentZLevel, prediction);
            }
            foreach (IPolylineShape shape in this._shapes())
            {
                if (shape == null || !_ShapeUtil._shapeStrokeContainsPoint(shape, point))
                {
                    continue;
                }
                if (prediction == null)
                {
                    return new HitTestResult(point, this, this, ElementType.Series, null);
                }
                HitTestResult result = new HitTestResult(point, this, this, ElementType.Series, null);
                return prediction.predicate(result) ? (result) : null;
            }
            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// The outer transform holds series-wide style; each segment gets a nested transform for
        /// its own stroke overrides and context style, and restoring it keeps those overrides from
        /// reaching the next segment. Shapes built here are not stored, so hit testing builds its
        /// own through _shapes.
        /// </summary>
        public void _renderConnectingLines(IRender render, IRenderContext context, List<ISeriesSegment> seriesLines)
        {
            // Read once so every segment in this pass uses the same aspect.
            LineAspect lineAspect = this.lineAspect;
            render.beginTransform();
            _applyDefaultStyle(render);
            _applyColor(render);
            _applyDataPointStyle(render);
            foreach (ISeriesSegment item in seriesLines)
            {
                List<ILineSegment> segments = this._lineSegmentsBuilder._buildLineSegments(item._pointViews, lineAspect);
                int oldSegmentLength = segments.Count;
                for (var index = 0; index < oldSegmentLength; index++)
                {
                    ILineSegment segment = segments[index];
                    IPolylineShape shape = _buildLineAspectLineShape(lineAspect, segment);
                    render.beginTransform();
                    _applyLineStyle_lineAspect(render, segment._style);
                    _applyDataPointStyleContext(render, context);
                    List <IPoint> shapePoints = _ShapeUtil._getShapePoints(shape);
                    // Missing shape points are dropped before the coordinate lists are built.
                    List<IPoint> points = shapePoints.filter(point => !(point == null));
                    List<double> x = points.map(point => point.x);
                    List<double> y = points.map(point => point.y);
                    // The transform opened for this segment is restored before skipping, because a
                    // shape with fewer than two points cannot be drawn.
                    if (points.Count <= 1)
                    {
                        render.restoreTransform();
                        continue;
                    }
                    // A shape whose first and last points are equal is closed, so it is drawn as a
                    // polygon.
                    if (points.get(0).equalsWith(points.get(points.Count - 1)))
                    {
                        render.drawPolygon(x, y);

                    }
                    else
                    {
                        render.drawLines(x, y);
                    }
                    render.restoreTransform();
                }
            }
            render.restoreTransform();
        }

        /// <summary>
        /// Setting a value overrides the plot-wide aspect for this series only.
        /// </summary>
        public LineAspect lineAspect
        {
            get
            {
                if (_lineAspect == null)
                {
                    return _getDefinition()._plotConfigOption.lineAspect;
                }
                return (LineAspect)_lineAspect;
            }
            set
            {
                _lineAspect = value;
            }
        }
        /// <summary>
        /// Copies only the non-null stroke properties of the segment style, so unset ones keep the
        /// series-wide values already applied.
        /// </summary>
        private void _applyLineStyle_lineAspect(IStyle dst, IStyle style)
        {
            if (style.strokeOpacity != null)
            {
                dst.strokeOpacity = style.strokeOpacity;
            }
            if (style.stroke != null)
            {
                dst.stroke = style.stroke;
            }
            if (style.strokeWidth != null)
            {
                dst.strokeWidth = style.strokeWidth;
            }
            if (style.strokeDasharray != null)
            {
                dst.strokeDasharray = style.strokeDasharray;
            }
        }
        /**
         * Lazy Caculate Shapes
         */
        private List<IPolylineShape> _shapes()
        {
            LineAspect lineAspect;
            int index, lineSegmentLength;
            List<ILineSegment> lineSegment;
            int lineCount;
            // The shape cache is filled at most once per layout; _layoutContent replaces
            // _shapeList whenever it rebuilds _pointViewsList.
            if (this._shapeList.Count != 0)
            {
                return this._shapeList;
            }
            if (_shapeList.Count == 0)
            {
                lineAspect = this.lineAspect;
                // Builds the same shapes that drawing builds, from the current lineAspect; a later
                // change to lineAspect is not seen by the cache until the next layout empties it.
                for (index = 0, lineSegmentLength = _pointViewsList.Count; index < lineSegmentLength; index++)
                {
                    lineSegment = _lineSegmentsBuilder._buildLineSegments(this._pointViewsList.get(index)._pointViews, lineAspect);
                    for (lineCount = 0; lineCount < lineSegment.Count; lineCount++)
                    {
                        IPolylineShape shape = _buildLineAspectLineShape(lineAspect, lineSegment.get(lineCount));
                        this._shapeList.push(shape);
                    }
                }
            }
            return _shapeList;
        }

        /// <summary>
        /// Line gives a straight polyline through the points. Spline and BezierCurve also receive
        /// the points just outside the segment, which are null when absent or lacking coordinates.
        /// Any other aspect is built as a step line that also takes swapAxes from the plot
        /// configuration.
        /// </summary>
        protected virtual IPolylineShape _buildLineAspectLineShape(LineAspect lineAspect, ILineSegment lineSegment)
        {
            List<IPoint> points = _convertToShapePoints(lineSegment._symbolPoints);

            IPoint pointA = (lineSegment._prePoint == null)
                ? null
                : _convertSymbolPointToShapePoint(lineSegment._prePoint._getX(), lineSegment._prePoint._getY());
            IPoint pointD = (lineSegment._nextPoint == null)
                ? null
                : _convertSymbolPointToShapePoint(lineSegment._nextPoint._getX(), lineSegment._nextPoint._getY());
            IPoint pointB, pointC;

            switch (lineAspect)
            {
                case LineAspect.Line:
                    return new _PolylineShape(points);
                case LineAspect.Spline:
                    pointB = (lineSegment._prePoint == null)
                        ? null
                        : _convertSymbolPointToShapePoint(lineSegment._prePoint._getX(), lineSegment._prePoint._getY());
                    pointC = (lineSegment._nextPoint == null)
                        ? null
                        : _convertSymbolPointToShapePoint(lineSegment._nextPoint._getX(), lineSegment._nextPoint._getY());

                    return _SplineLineShapeBuilder._defaultBuilder._buildSplineLineShape(points, pointB, pointC);
                case LineAspect.BezierCurve:
                    return _BezierLineShapeBuilder._defaultBuilder._buildBezierLineShape(points, pointA, pointD);
                default:
                    bool swapAxes = _getPlotView()._getDefinition()._plotConfigOption.swapAxes;
                    return _StepLineShapeBuilder._defaultBuilder._buildStepLineShape(points, lineAspect, swapAxes);
            }
        }


        /// <summary>
        /// Symbols without usable coordinates are skipped, so a shape can have fewer points than
        /// its segment.
        /// </summary>
        private List<IPoint> _convertToShapePoints(List<ISymbolPoint> symbols)
        {
            List<IPoint> result = new List<IPoint>();
            symbols.forEach(symbol =>
            {
                IPoint point = _convertSymbolPointToShapePoint(symbol._getX(), symbol._getY());
                if (point != null)
                {
                    result.push(point);
                }
            });
            return result;
        }

        /// <summary>
        /// Returns null when either coordinate is null or NaN, which callers treat as a missing
        /// point.
        /// </summary>
        private IPoint _convertSymbolPointToShapePoint(double? x, double? y)
        {
            if (Functions.isNaN(x) || x == null || Functions.isNaN(y) || y == null)
            {
                return null;
            }
            return new Point((double)x, (double)y);
        }
    }
}
#pragma warning restore 1591
