/*
 * Lays out, draws and hit-tests one area series on a cartesian, radial or polygonal plot. During
 * layout, BuildAreaShapes splits the viewport point views into connected runs, one area shape per
 * run. ApplyBaseLine then fills any missing lower line from the baseline, maps every point to plot
 * coordinates and reshapes the lines for the line aspect. Drawing flushes a pipeline that holds
 * only this view, and _draw fills the stored shapes; where range values fall, a shape is cut at
 * the crossings of its upper and lower lines so the falling parts can use the alternate style.
 * seriesShapes and shapePointViews are built together and matched by index, so layout has to run
 * before drawing, hit tests or tooltip lookups.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaCartesianSeriesView : _BaseCartesianSeriesView<IAreaCartesianGroupView, ISymbolCartesianPointView>
        , IAreaCartesianSeriesView, ICartesianSeriesView, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, IDisplayable, ILineAreaSeriesConfig, ISeriesConfig, IQueryShowTooltipModel, IShowTooltipModel
    {
        /// <summary>
        /// Null means no override, and the lineAspect getter then falls back to the plot
        /// configuration.
        /// </summary>
        GrapeCity.DataVisualization.Options.LineAspect? lineAspectOverride;
        /// <summary>
        /// Returns the override once one has been assigned, else the plot option's lineAspect. The
        /// setter takes a non-nullable LineAspect, so an assigned override can't be cleared through
        /// this property. ApplyBaseLine reads it once per layout.
        /// </summary>
        public GrapeCity.DataVisualization.Options.LineAspect lineAspect
        {
            get
            {
                if (this.lineAspectOverride == null)
                {
                    return this._getDefinition()._plotConfigOption.lineAspect;
                }
                return this.lineAspectOverride.Value;
            }

            set
            {
                this.lineAspectOverride = value;
            }
        }

        public _AreaCartesianSeriesView(IAreaCartesianGroupView ownerView, ICartesianSeriesDataModel data) : base(ownerView, data)
        {
            // Starts with no override, so lineAspect follows the plot configuration until it is
            // set.
            this.lineAspectOverride = default(GrapeCity.DataVisualization.Options.LineAspect?);
            this.seriesShapes = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape>();
            this.shapePointViews = new System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>();
            // The pipeline's only displayable is this view. _drawView flushes it, and
            // queryInterface hands it out under the name "IDisplayablePipeLine".
            this.displayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
        }

        /// <summary>
        /// Chooses the point view class by axis mode, and Polygonal or any other mode takes the
        /// default branch. The index passed is the series' current point view count, so each new
        /// view gets the next position.
        /// </summary>
        protected override ISymbolCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            switch (_getAxisMode())
            {
                case GrapeCity.DataVisualization.Options.AxisMode.Cartesian:
                    return new _XySymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
                case GrapeCity.DataVisualization.Options.AxisMode.Radial:
                    return new _RadialSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
                default:
                    return new _PolygonalSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
            }
        }

        /// <summary>
        /// Only the exact name "IDisplayablePipeLine" is answered here; every other name goes to
        /// the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IDisplayablePipeLine")
            {
                return this.displayablePipeLine;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// One area shape per connected run of points, rebuilt on each layout. Entry i pairs with
        /// shapePointViews[i], and HasDescendingValues and GetValueChanges look shapes up by
        /// reference to find that pairing.
        /// </summary>
        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape> seriesShapes;
        /// <summary>
        /// Point views grouped by shape, in the same order as seriesShapes.
        /// </summary>
        System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>> shapePointViews;
        readonly DisplayablePipeLine displayablePipeLine;

        /// <summary>
        /// Applies the style once, then handles each shape in one of two ways. If none of the
        /// shape's range points fall, the whole outline is filled with stroke width 0 and the
        /// border is drawn separately. Otherwise the shape is cut into polygons at the line
        /// crossings, and each polygon is filled with the normal or the alternate style.
        /// </summary>
        public void _renderAreaShapes(IRender render, IRenderContext context, System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape> areaShapes)
        {
            _applyStyle(render, context);
            foreach (var elem in areaShapes)
            {
                // A shape that isn't found in seriesShapes, or has no recorded point views, counts
                // as not descending and is filled whole.
                if (!this.HasDescendingValues(elem))
                {
                    render.beginTransform();
                    render.strokeWidth = (System.Nullable<double>)(0);
                    render.drawPolygon(elem._xs(), elem._ys(), null, null);
                    render.restoreTransform();
                    this.DrawBorders(render, elem);
                    continue;
                }

                // vs holds the polygons in order along the line, and us holds the direction
                // changes with zeros and repeats removed. Polygon i gets the alternate style when
                // us[i] is -1; polygons past the end of us keep the normal style. For example,
                // values that rise, fall, then rise give us = [1, -1, 1], so only polygon 1 uses
                // altStyle.
                var vs = this.SplitIntoPolygons(elem);
                var us = this.GetValueChanges(elem);
                for (int i = 0; i < vs.Count; i++)
                {
                    render.beginTransform();
                    // The flag is cleared before each polygon so the previous polygon's choice
                    // doesn't carry over. It is the flag _applyDataPointStyle reads.
                    context._altStyle = false;
                    if (i < us.Count && us.get(i) < 0 && _getDefinition()._plotConfigOption.altStyle != null)
                    {
                        context._altStyle = true;
                    }

                    _applyStyle(render, context);
                    // Cleared right after the style is applied, so later style applications in
                    // this render context see the normal style.
                    context._altStyle = false;
                    render.strokeWidth = (System.Nullable<double>)(0);
                    // Flattens the polygon's points into parallel x and y arrays using cached
                    // delegates from PointMappers.
                    render.drawPolygon(vs[i].points.map(_AreaCartesianSeriesView.PointMappers.PointX ?? (_AreaCartesianSeriesView.PointMappers.PointX = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, double>(_AreaCartesianSeriesView.PointMappers.Instance.ReadX))), vs[i].points.map(_AreaCartesianSeriesView.PointMappers.PointY ?? (_AreaCartesianSeriesView.PointMappers.PointY = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, double>(_AreaCartesianSeriesView.PointMappers.Instance.ReadY))), null, null);
                    render.restoreTransform();
                }

                // The border is drawn once over the whole shape, not once per split polygon.
                this.DrawBorders(render, elem);
            }
        }

        /// <summary>
        /// Renders whatever shapes the last layout stored, or the list given to _setSeriesShapes.
        /// </summary>
        public void _draw(IRender render, IRenderContext context)
        {
            this._renderAreaShapes(render, context, this._getSeriesShapes());
        }

        /// <summary>
        /// True when the point lies inside any area shape, like contains; false when there are no
        /// shapes.
        /// </summary>
        public bool _contains(IPoint point)
        {
            // Checks every shape without stopping early. It uses _ShapeUtil, while contains and
            // _hitTest use _Util.IsPointInPolygon2.
            var result = false;
            foreach (var area in this.seriesShapes)
            {
                if (_ShapeUtil._shapeContainsPoint(area, point))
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

        public override System.Collections.Generic.List<IShape> _shapes()
        {
            // Returns a new list filled with s.clone() for each stored shape rather than the
            // stored shape objects.
            var ss = new System.Collections.Generic.List<IShape>();
            foreach (var s in this.seriesShapes)
            {
                ss.push(s.clone());
            }

            return ss;
        }

        public System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>> _getShapePointViews()
        {
            return this.shapePointViews;
        }

        /// <summary>
        /// Stores the given list as is. It must stay index-aligned with seriesShapes, or the fall
        /// checks in _renderAreaShapes pair shapes with the wrong point views.
        /// </summary>
        public void _setShapePointViews(System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>> value)
        {
            this.shapePointViews = value;
        }

        public System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape> _getSeriesShapes()
        {
            return this.seriesShapes;
        }

        public void _setSeriesShapes(System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape> value)
        {
            // Builds a new list through Select, which casts with "as _AreaShape". Any entry of
            // another IAreaShape type becomes null.
            this.seriesShapes = value.map(_AreaCartesianSeriesView.PointMappers.AreaShapeSelector ?? (_AreaCartesianSeriesView.PointMappers.AreaShapeSelector = new System.Func<GrapeCity.DataVisualization.Chart.IAreaShape, GrapeCity.DataVisualization.Chart.IAreaShape>(_AreaCartesianSeriesView.PointMappers.Instance.Select)));
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Base layout runs first. Shapes are then built in data space from the viewport point
            // views, and ApplyBaseLine completes the lower lines and maps them to plot space.
            // Swapping the last two steps would map shapes that don't exist yet.
            base._layoutContent(render, rectangle, context);
            this.seriesShapes = this.BuildAreaShapes(this._viewportPointViews());
            var areaBaseLine = context._areaBaseLine;
            this.ApplyBaseLine(this._getCartesianSeriesDataModel(), areaBaseLine);
        }

        /// <summary>
        /// Colors are assigned in stages, and each later assignment overwrites the earlier one: the
        /// palette default, then the gradient or the series color, then the plot color policy.
        /// </summary>
        protected override void _applyColor(IStyle style)
        {
            var dataModel = this._getCartesianSeriesDataModel();
            var cartesianGroupView = this._ownerView;
            var defaultColor = this._getDefinition()._paletteColorProvider._defaultColor();
            if (defaultColor != null)
            {
                style.fill = defaultColor;
                style.stroke = defaultColor;
            }

            // With a gradient scale, the fill spans the y range of all point views, taking both
            // upper and lower scale values and skipping nulls and NaN. Stroke isn't set in this
            // branch, so it keeps the palette default if there was one.
            if (dataModel._getGradientColorScale() != null)
            {
                // The extremes start inverted. If no point has a usable y value, min stays at
                // MaxValue and max at MinValue, and both go to ClampColorRange unchanged.
                var max = double.MinValue;
                var min = double.MaxValue;
                foreach (var shape in this._pointViews)
                {
                    if (shape == null)
                    {
                        continue;
                    }

                    var yRange = cartesianGroupView._getYScaleValue(shape);
                    System.Nullable<double> yValue = yRange.upperY;
                    if (yValue != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yRange.upperY))
                    {
                        if (yValue > max)
                        {
                            max = yValue.Value;
                        }

                        if (yValue < min)
                        {
                            min = yValue.Value;
                        }
                    }

                    yValue = yRange.lowerY;
                    if (yValue != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yRange.lowerY))
                    {
                        if (yValue > max)
                        {
                            max = yValue.Value;
                        }

                        if (yValue < min)
                        {
                            min = yValue.Value;
                        }
                    }
                }

                // Widens the data range toward zero or the axis bounds before color stops are
                // computed. For example, data 20..80 on an axis from -50 to 100 gives a range of
                // 0..80.
                var colorRange = this.ClampColorRange(min, max, this._ownerView._yAxisView());
                var xx1 = colorRange.get(0);
                var y2 = colorRange.get(1);
                style.fill = _LinearGradientColor._fromDegree(360, dataModel._getGradientColorScale()._calculateColorStopsOfRange(xx1, y2));
            }
            else
            {
                var color = this.color;
                if (color != null)
                {
                    style.fill = color;
                    style.stroke = color;
                }
            }

            var plotView = this._getPlotView();
            // The policy comes from the built-in builders together with the plot's plugin options;
            // null keeps the colors chosen above.
            var plotColorStrategy = _BuildInPlotColorPolicyBuilderCollection._defaultBuilders()._plotColorPolicy(plotView, plotView._getDefinition()._plotConfigOption.plugins, plotView._getDefinition()._pluginCollection);
            if (plotColorStrategy == null)
            {
                return;
            }

            var colorHtml = plotColorStrategy._buildColor(this);
            if (colorHtml != null)
            {
                style.fill = colorHtml;
                style.stroke = colorHtml;
            }
        }

        /// <summary>
        /// Only the first matching branch changes the range. With axis 10..100 and data 20..80,
        /// start becomes 10, giving [10, 80]. With axis -50..100 and data 20..80, start becomes 0.
        /// With axis -100..50 and data -80..-20, end becomes 0. The axis minimum and maximum must
        /// have values, since .Value is read directly.
        /// </summary>
        private System.Collections.Generic.List<double> ClampColorRange(double start, double end, IAxisView axisView)
        {
            double minimumDouble = axisView._scaleModel._minimum.Value;
            double maximumDouble = axisView._scaleModel._maximum.Value;
            if (minimumDouble >= 0 && start > minimumDouble)
            {
                start = minimumDouble;
            }
            else if (maximumDouble <= 0 && end < maximumDouble)
            {
                end = maximumDouble;
            }
            else if (end > 0 && start > 0)
            {
                start = 0;
            }
            else if (end < 0 && start < 0)
            {
                end = 0;
            }

            return new System.Collections.Generic.List<double>(){start, end};
        }

        /// <summary>
        /// Cuts an area into polygons at each point where an upper segment crosses a lower one.
        /// Each polygon runs from the previous crossing along the upper line to the new crossing,
        /// then back along the lower line. For upper (0,2),(1,0) and lower (0,0),(1,2), the
        /// crossing at (0.5,1) gives [upper0, cross, lower0] and then [cross, upper1, lower1]. With
        /// no crossing, the result is one polygon: the upper line followed by the reversed lower
        /// line.
        /// </summary>
        private System.Collections.Generic.List<_PolygonShape> SplitIntoPolygons(IAreaShape a)
        {
            var ps = new System.Collections.Generic.List<_PolygonShape>();
            if (a == null)
            {
                return ps;
            }

            var upperLine = a._upperLine();
            var lowerLine = a._lowerLine();
            var lastValidXUpper = 0d;
            var lastValidXLower = 0d;
            IPoint prevCrossPoint = null;
            // Tests every upper segment against every lower segment, so the cost grows with the
            // product of the two line lengths.
            for (var i = 0; i < upperLine.Count - 1; i++)
            {
                for (var j = 0; j < lowerLine.Count - 1; j++)
                {
                    var crossPointU1 = upperLine.get(i);
                    var crossPointU2 = upperLine.get(i + 1);
                    var crossPointL1 = lowerLine.get(j);
                    var crossPointL2 = lowerLine.get(j + 1);
                    var currentCrossPoint = _AlgorithmUtils._getCrossPoint(crossPointU1, crossPointU2, crossPointL1, crossPointL2);
                    // A crossing that equals the start of either segment is skipped, so a shared
                    // vertex isn't counted twice from neighbouring segment pairs.
                    if (currentCrossPoint == null || currentCrossPoint.equalsWith(crossPointU1) || currentCrossPoint.equalsWith(crossPointL1))
                    {
                        continue;
                    }

                    var points = new System.Collections.Generic.List<IPoint>();
                    // The first polygon has no earlier crossing and starts at the first vertex not
                    // yet used.
                    if (prevCrossPoint != null)
                    {
                        points.push(prevCrossPoint);
                    }

                    for (var deltaUpper = lastValidXUpper; deltaUpper <= i; deltaUpper++)
                    {
                        points.push(upperLine.get(deltaUpper));
                    }

                    points.push(currentCrossPoint);
                    for (double deltaLower = j; deltaLower >= lastValidXLower; deltaLower--)
                    {
                        points.push(lowerLine.get(deltaLower));
                    }

                    ps.push(new _PolygonShape(points));
                    // The next polygon starts after the vertices this one consumed.
                    lastValidXUpper = i + 1;
                    lastValidXLower = j + 1;
                    prevCrossPoint = currentCrossPoint;
                }
            }

            // The final polygon covers whatever lies after the last crossing, or the whole shape
            // if there was none.
            var lastPoints = new System.Collections.Generic.List<IPoint>();
            if (prevCrossPoint != null)
            {
                lastPoints.push(prevCrossPoint);
            }

            for (var deltaUpper = lastValidXUpper; deltaUpper < upperLine.Count; deltaUpper++)
            {
                lastPoints.push(upperLine.get(deltaUpper));
            }

            for (var deltaLower = lowerLine.Count - 1; deltaLower >= lastValidXLower; deltaLower--)
            {
                lastPoints.push(lowerLine.get(deltaLower));
            }

            ps.push(new _PolygonShape(lastPoints));
            return ps;
        }

        /// <summary>
        /// True when any range point in this shape's run has a previous value greater than its
        /// current value, with a missing value read as 0. Point views that aren't range points are
        /// ignored.
        /// </summary>
        private bool HasDescendingValues(IAreaShape a)
        {
            var i = this.seriesShapes.indexOf(a);
            if (!(0 <= i) || !(i < this.shapePointViews.Count))
            {
                return false;
            }

            if (this.shapePointViews.get(i) == null || this.shapePointViews.get(i).Count <= 0)
            {
                return false;
            }

            foreach (var p in this.shapePointViews.get(i))
            {
                if (!p._isRangePointView())
                {
                    continue;
                }

                var displayValue = p._getDisplayValue();
                var previous = displayValue.previous.HasValue ? displayValue.previous.Value : 0;
                var current = displayValue.value.HasValue ? displayValue.value.Value : 0;
                if (previous > current)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Records +1, -1 or 0 for each range point (rise, fall or equal), then drops zeros and
        /// keeps a value only when it differs from the entry just before it in the raw list. For
        /// example, 0,1,1,0,-1,-1,1 becomes [1,-1,1], and 1,0,1 becomes [1,1] because the second 1
        /// follows a 0. It is only called after HasDescendingValues returned true for the same
        /// shape, so changes has at least one entry.
        /// </summary>
        private System.Collections.Generic.List<double> GetValueChanges(IAreaShape a)
        {
            var changes = new System.Collections.Generic.List<double>();
            var index = this.seriesShapes.indexOf(a);
            if (0 <= index && index < this.shapePointViews.Count && this.shapePointViews.get(index) != null && this.shapePointViews.get(index).Count > 0)
            {
                foreach (var p in this.shapePointViews.get(index))
                {
                    if (!p._isRangePointView())
                    {
                        continue;
                    }

                    var displayValue = p._getDisplayValue();
                    var previous = displayValue.previous.HasValue ? displayValue.previous.Value : 0;
                    var current = displayValue.value.HasValue ? displayValue.value.Value : 0;
                    if (previous < current)
                    {
                        changes.push(1);
                    }
                    else if (previous > current)
                    {
                        changes.push(-1);
                    }
                    else
                    {
                        changes.push(0);
                    }
                }
            }

            var result = new System.Collections.Generic.List<double>();
            if (changes.get(0) != 0)
            {
                result.push(changes.get(0));
            }

            for (var i = 1; i < changes.Count; i++)
            {
                if (changes.get(i) != 0 && changes.get(i) != changes.get(i - 1))
                {
                    result.push(changes.get(i));
                }
            }

            return result;
        }

        protected override void _applyDataPointStyle(IStyle style, IRenderContext context)
        {
            // Style layers are applied in this order: the dv style, the alternate or normal plot
            // style, the series style, then the internal style.
            _OptionUtility._applyStyleOption(style, this._getDefinition()._dvConfigOption.style);
            // The alternate plot style is used only when the render context asks for it and the
            // plot defines one.
            if (context._altStyle && this._getDefinition()._plotConfigOption.altStyle != null)
            {
                _OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._plotConfigOption.altStyle);
            }
            else
            {
                _OptionUtility._applyDataPointStyleOption(style, this._getDefinition()._plotConfigOption.style);
            }

            _OptionUtility._applyDataPointStyleOption(style, this._getCartesianSeriesDataModel()._seriesStyle());
            _OptionUtility._applyDataPointStyleOption(style, this._internalStyle());
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The flush is wrapped in a transform so render state set during it is restored
            // afterward.
            render.beginTransform();
            this.displayablePipeLine._flush(render, context);
            render.restoreTransform();
        }

        /// <summary>
        /// Finds the first non-null strokeWidth in the internal style, then the series style, then
        /// the plot style. It returns null if none sets one; the dv style isn't consulted.
        /// </summary>
        public GrapeCity.DataVisualization.Options.IStrokeWidthOption _getStyleStrokeWidth()
        {
            GrapeCity.DataVisualization.Options.IDataPointStyleOption style = this._internalStyle();
            if (style != null && style.strokeWidth != null)
            {
                return style.strokeWidth;
            }

            style = this._getCartesianSeriesDataModel()._seriesStyle();
            if (style != null && style.strokeWidth != null)
            {
                return style.strokeWidth;
            }

            style = this._getDefinition()._plotConfigOption.style;
            if (style != null && style.strokeWidth != null)
            {
                return style.strokeWidth;
            }

            return null;
        }

        /// <summary>
        /// In Cartesian mode, no border is drawn when every lower value along the category axis (y
        /// when axes are swapped, otherwise x) equals its predecessor; every() is also true for an
        /// empty list. A uniform or unset stroke width outlines the whole polygon with no fill.
        /// Mixed widths draw each side separately: top is the upper line, bottom is the lower line,
        /// and left and right join the first or last lower and upper points.
        /// </summary>
        private void DrawBorders(IRender a, IAreaShape b)
        {
            if (this._getAxisMode() == GrapeCity.DataVisualization.Options.AxisMode.Cartesian)
            {
                var filter = new _AreaCartesianSeriesView.SegmentFilter();
                filter.segmentValues = this._swapAxes() ? b.lowerYs() : b.lowerXs();
                if (filter.segmentValues.every(new System.Func<double, int, bool>(filter.IsRepeatOfPrevious)))
                {
                    return;
                }
            }

            var style = this._getStyleStrokeWidth();
            // A null option counts as uniform, the same as four equal sides.
            if (style == null || (style.top == style.right && style.top == style.bottom && style.top == style.left))
            {
                // The outline is skipped when the renderer's current stroke width is 0.
                if (a.strokeWidth == 0)
                {
                    return;
                }

                a.beginTransform();
                a.fill = _CssColor.NoneColor();
                a.drawPolygon(b._xs(), b._ys(), null, null);
                a.restoreTransform();
                return;
            }

            // A side is drawn only when its width is positive, and each side sets its own stroke
            // width first.
            if (style.top > 0)
            {
                a.strokeWidth = (System.Nullable<double>)(style.top);
                a.drawLines(b.upperXs(), b.upperYs(), null, null);
            }

            if (style.bottom > 0)
            {
                a.strokeWidth = (System.Nullable<double>)(style.bottom);
                a.drawLines(b.lowerXs(), b.lowerYs(), null, null);
            }

            if (style.left > 0)
            {
                a.strokeWidth = (System.Nullable<double>)(style.left);
                System.Collections.Generic.List<double> x1s = new System.Collections.Generic.List<double>();
                // The left edge needs both lines to be non-empty; otherwise it is skipped.
                if (b.lowerXs().Count > 0 && b.upperXs().Count > 0)
                {
                    x1s.Add(b.lowerXs().get(0));
                    x1s.Add(b.upperXs().get(0));
                }

                System.Collections.Generic.List<double> y1s = new System.Collections.Generic.List<double>();
                if (b.lowerYs().Count > 0 && b.upperYs().Count > 0)
                {
                    y1s.Add(b.lowerYs().get(0));
                    y1s.Add(b.upperYs().get(0));
                }

                if (x1s.Count > 0 && y1s.Count > 0)
                {
                    a.drawLines(x1s, y1s, null, null);
                }
            }

            if (style.right > 0)
            {
                a.strokeWidth = (System.Nullable<double>)(style.right);
                System.Collections.Generic.List<double> x2s = new System.Collections.Generic.List<double>();
                if (b.lowerXs().Count > 0 && b.upperXs().Count > 0)
                {
                    x2s.Add(b.lowerXs().get(b.lowerXs().Count - 1));
                    x2s.Add(b.upperXs().get(b.upperXs().Count - 1));
                }

                System.Collections.Generic.List<double> y2s = new System.Collections.Generic.List<double>();
                if (b.lowerYs().Count > 0 && b.upperYs().Count > 0)
                {
                    y2s.Add(b.lowerYs().get(b.lowerYs().Count - 1));
                    y2s.Add(b.upperYs().get(b.upperYs().Count - 1));
                }

                if (x2s.Count > 0 && y2s.Count > 0)
                {
                    a.drawLines(x2s, y2s, null, null);
                }
            }
        }

        /// <summary>
        /// Works only at this view's z-level. When the point is inside the view rectangle and
        /// inside some shape, the first such shape yields a series-level result if the prediction
        /// accepts it, and null if it doesn't, with no fallback to the base. When no shape contains
        /// the point, the base hit test decides.
        /// </summary>
        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            var view = this;
            if (view._zLevel != currentZLevel)
            {
                return null;
            }

            var rect = view._rectangle();
            if (rect != null && rect.contains(point))
            {
                foreach (var shape in view.seriesShapes)
                {
                    if (!_Util.IsPointInPolygon2(point, shape._xs(), shape._ys()))
                    {
                        continue;
                    }

                    var hitTestResult = new HitTestResult(point, view, view, GrapeCity.DataVisualization.Options.ElementType.Series, null);
                    if (prediction == null || prediction.predicate(hitTestResult))
                    {
                        return hitTestResult;
                    }

                    return null;
                }
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        /// <summary>
        /// Points filtered out as empty are left out of shapes but don't break the connection
        /// between their neighbours here; only _getConnectedStatus starts a new shape.
        /// </summary>
        bool IsEmptyPoint(ICartesianPointView a)
        {
            return a._dataScaleFilteredType == _DataScaleFilteredType.Empty;
        }

        /// <summary>
        /// Walks the points in order, skipping those with no x scale value or filtered as empty.
        /// Each kept point's upper and lower y are appended to the current shape, and a new shape
        /// starts whenever a point isn't connected to the next one. The final shape is always
        /// pushed, even if it is empty. Empty input returns an empty list and leaves
        /// shapePointViews as it was.
        /// </summary>
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape> BuildAreaShapes(System.Collections.Generic.List<ICartesianPointView> a)
        {
            if (a.Count <= 0)
            {
                return new System.Collections.Generic.List<IAreaShape>();
            }

            var plotView = this._ownerView._getCartesianPlotView() as IAreaCartesianPlotView;
            var axisMode = this._getAxisMode();
            var startStack = 0d;
            this.shapePointViews = new System.Collections.Generic.List<System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianPointView>>();
            var rs = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IAreaShape>();
            var upperPoints = new System.Collections.Generic.List<IPoint>();
            var lowerPoints = new System.Collections.Generic.List<IPoint>();
            // Works on a copy so the closing point appended below doesn't change the caller's
            // list.
            a = a.slice();
            // For radial or polygonal plots with a category x dimension, not stacked, and when
            // _canAppendPointView allows it, the first point is repeated at the end so the area
            // closes around the centre.
            if (axisMode != GrapeCity.DataVisualization.Options.AxisMode.Cartesian && this._dataModel._group().X() is ICategoryDimension && !plotView._isStack() && this._canAppendPointView())
            {
                a.push(a.get(0));
            }

            var len = a.Count;
            for (var i = 0; i < len; i++)
            {
                var p = a.get(i);
                var x = _getCartesianGroupView()._getXScaleValue(p);
                if (x == null)
                {
                    continue;
                }

                if (this.IsEmptyPoint(p))
                {
                    continue;
                }

                // startStack advances only after a point has been recorded, so every shape closed
                // inside the loop has at least one point view. A trailing shape whose points were
                // all skipped gets no shapePointViews entry.
                if (this.shapePointViews.Count == startStack)
                {
                    this.shapePointViews.push(new System.Collections.Generic.List<ICartesianPointView>());
                }
                else if (this.shapePointViews.get(startStack) == null)
                {
                    this.shapePointViews.set(startStack, new System.Collections.Generic.List<ICartesianPointView>());
                }

                this.shapePointViews.get(startStack).push(p);
                var yRange = _getCartesianGroupView()._getYScaleValue(p);
                // Upper and lower points are added independently, so a point with a valid upper
                // value but a NaN lower value lengthens only the upper line. A lower line left
                // empty is filled from the baseline in ApplyBaseLine.
                if (yRange.upperY != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yRange.upperY))
                {
                    upperPoints.push(new Point(x.Value, yRange.upperY.Value));
                }

                if (yRange.lowerY != null && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(yRange.lowerY))
                {
                    lowerPoints.push(new Point(x.Value, yRange.lowerY.Value));
                }

                // The last point has no successor, so there is no connection check.
                if (i == len - 1)
                {
                    break;
                }

                var nextP = a.get(i + 1);
                if (!this._getConnectedStatus(p, nextP))
                {
                    rs.push(new _AreaShape(lowerPoints, upperPoints));
                    startStack++;
                    lowerPoints = new System.Collections.Generic.List<IPoint>();
                    upperPoints = new System.Collections.Generic.List<IPoint>();
                }
            }

            rs.push(new _AreaShape(lowerPoints, upperPoints));
            return rs;
        }

        /// <summary>
        /// Completes each shape and moves it to plot space. A shape with upper points but no lower
        /// points takes its lower line from the baseline segment between its first and last upper
        /// x. In Cartesian mode this always happens; in other modes only for category x when the
        /// upper line isn't already closed. Every point is then mapped, and the line aspect is
        /// applied.
        /// </summary>
        private void ApplyBaseLine(ICartesianSeriesDataModel a, _BaseLine b)
        {
            var cartesianGroupView = this._ownerView;
            var mode = this._getAxisMode();
            var hasData = a._group().X() is ICategoryDimension;
            var xAxisView = cartesianGroupView._xAxisView();
            var yAxisView = cartesianGroupView._yAxisView();
            var lineAspect = this.lineAspect;
            foreach (var shape in this.seriesShapes)
            {
                if (shape._upperLine().Count > 0 && shape._lowerLine().Count == 0)
                {
                    var upperLine = shape._upperLine();
                    if (mode == GrapeCity.DataVisualization.Options.AxisMode.Cartesian || (hasData && !upperLine.get(upperLine.Count - 1).equalsWith(upperLine.get(0))))
                    {
                        foreach (var point in b._takeSegment(shape.upperXs().get(0), shape.upperXs().get(shape.upperXs().Count - 1)))
                        {
                            shape._lowerLine().push(point);
                        }
                    }

                    // On non-cartesian, non-stacked plots, the filled lower line is closed by
                    // repeating a clone of its first point.
                    if (mode != GrapeCity.DataVisualization.Options.AxisMode.Cartesian && hasData && !cartesianGroupView._isStack() && shape._lowerLine().Count > 0)
                    {
                        shape._lowerLine().push(shape._lowerLine().get(0).clone());
                    }

                    var detail = a._detailValue();
                    // For stack-group details, clones of the upper line are merged into the
                    // baseline. Clones are needed because MapPointToPlot below rewrites the
                    // original points in place.
                    if (detail != null && detail._definition() is IStackGroupDetailEncodingDefintion)
                    {
                        b._mergeSegment(shape._upperLine().map(_AreaCartesianSeriesView.PointMappers.PointCloner ?? (_AreaCartesianSeriesView.PointMappers.PointCloner = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, GrapeCity.DataVisualization.Chart.IPoint>(_AreaCartesianSeriesView.PointMappers.Instance.ClonePoint))));
                    }
                }

                // Captures the shape in data coordinates before mapping mutates it; the step line
                // aspects interpolate from this copy.
                var originalShape = shape.clone();
                foreach (var point in shape._upperLine())
                {
                    if (!this.MapPointToPlot(cartesianGroupView, mode, xAxisView, yAxisView, point))
                    {
                        // One unmappable point hides the whole series and stops mapping that line,
                        // leaving its remaining points in data coordinates. Later shapes are still
                        // processed.
                        this._visible = false;
                        break;
                    }
                }

                foreach (var point in shape._lowerLine())
                {
                    if (!this.MapPointToPlot(cartesianGroupView, mode, xAxisView, yAxisView, point))
                    {
                        this._visible = false;
                        break;
                    }
                }

                this.ApplyLineAspect(lineAspect, shape, originalShape as IAreaShape);
            }
        }

        /// <summary>
        /// Turns the point's data values into pixels through the axis scale models and returns
        /// false if either value is null or NaN. On polar axes px is the radius and py the angle: r
        /// = 50 and angle 0 around centre (200, 150) gives (250, 150). The point is overwritten in
        /// place.
        /// </summary>
        bool MapPointToPlot(ICartesianGroupView groupView, GrapeCity.DataVisualization.Options.AxisMode axisMode, IAxisView xAxisView, IAxisView yAxisView, IPoint point)
        {
            System.Nullable<double> px, py;
            px = xAxisView._scaleModel._value(point.x);
            py = yAxisView._scaleModel._value(point.y);
            if (px == null || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(px) || py == null || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(py))
            {
                return false;
            }

            // With swapped axes, the two scaled values trade roles before positioning.
            if (this._swapAxes())
            {
                var tmpPy = py;
                py = px;
                px = tmpPy;
            }

            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal || axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial)
            {
                var r = px.Value;
                point.x = GrapeCity.DataVisualization.TypeScript.Math.cos(py) * r + groupView._cx();
                point.y = GrapeCity.DataVisualization.TypeScript.Math.sin(py) * r + groupView._cy();
                return true;
            }

            point.x = px.Value;
            point.y = py.Value;
            return true;
        }

        /// <summary>
        /// Replaces the contents of b's lines in place (setLength(0), then push), so the shape
        /// objects stored in seriesShapes stay the same. A null or empty result, or the same list
        /// returned for Straight, leaves a line unchanged.
        /// </summary>
        void ApplyLineAspect(GrapeCity.DataVisualization.Options.LineAspect a, IAreaShape b, IAreaShape c)
        {
            var bLowerLine = b._lowerLine();
            var cLowerLine = c._lowerLine();
            var lowerPoints = this.InterpolateLine(a, bLowerLine, cLowerLine);
            if (lowerPoints != null && lowerPoints.Count > 0 && bLowerLine != lowerPoints)
            {
                bLowerLine.setLength(0);
                foreach (var point in lowerPoints)
                {
                    bLowerLine.push(point);
                }
            }

            var bUpperLine = b._upperLine();
            var cUpperLine = c._upperLine();
            var upperPoints = this.InterpolateLine(a, bUpperLine, cUpperLine);
            if (upperPoints == null || upperPoints.Count <= 0 || bUpperLine == upperPoints)
            {
                return;
            }

            bUpperLine.setLength(0);
            foreach (var point in upperPoints)
            {
                bUpperLine.push(point);
            }
        }

        /// <summary>
        /// Straight returns b itself. Spline and Bezier resample b, which is already in plot space.
        /// The step variants work from c, the data-space copy, and map the results to plot space.
        /// An unknown aspect returns null, which leaves the line as it is.
        /// </summary>
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> InterpolateLine(GrapeCity.DataVisualization.Options.LineAspect a, System.Collections.Generic.List<IPoint> b, System.Collections.Generic.List<IPoint> c)
        {
            switch (a)
            {
                case GrapeCity.DataVisualization.Options.LineAspect.Straight:
                    return b;
                case GrapeCity.DataVisualization.Options.LineAspect.Spline:
                    return this.ToSplinePoints(b);
                case GrapeCity.DataVisualization.Options.LineAspect.BezierCurve:
                    return this.ToBezierPoints(b);
                case GrapeCity.DataVisualization.Options.LineAspect.StepLeft:
                    return this.ToStepLeftPoints(c);
                case GrapeCity.DataVisualization.Options.LineAspect.StepCenter:
                    return this.ToStepCenterPoints(c);
                case GrapeCity.DataVisualization.Options.LineAspect.StepRight:
                    return this.ToStepRightPoints(c);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Splits the points into x and y arrays, computes the spline coefficients into the four
        /// lists, and samples the resulting curve into points.
        /// </summary>
        private System.Collections.Generic.List<IPoint> ToSplinePoints(System.Collections.Generic.List<IPoint> a)
        {
            var xs = a.map(_AreaCartesianSeriesView.PointMappers.PointXOfLine ?? (_AreaCartesianSeriesView.PointMappers.PointXOfLine = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, double>(_AreaCartesianSeriesView.PointMappers.Instance.ReadXOfLine)));
            var ys = a.map(_AreaCartesianSeriesView.PointMappers.PointYOfLine ?? (_AreaCartesianSeriesView.PointMappers.PointYOfLine = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, double>(_AreaCartesianSeriesView.PointMappers.Instance.ReadYOfLine)));
            var cp1s = new System.Collections.Generic.List<IPoint>();
            var cp2s = new System.Collections.Generic.List<IPoint>();
            var cp3s = new System.Collections.Generic.List<IPoint>();
            var cp4s = new System.Collections.Generic.List<IPoint>();
            _SplineCurveShape._calculateCoefficients(xs, ys, cp1s, cp2s, cp3s, cp4s, null, null);
            var spline = new _SplineCurveShape(xs, ys, cp1s, cp2s, cp3s, cp4s, default(System.Nullable<double>));
            return spline._getPoints();
        }

        /// <summary>
        /// Same flow as ToSplinePoints, but with Bezier control points computed from the x and y
        /// arrays.
        /// </summary>
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> ToBezierPoints(System.Collections.Generic.List<IPoint> a)
        {
            var xs = a.map(_AreaCartesianSeriesView.PointMappers.PointXOfCurve ?? (_AreaCartesianSeriesView.PointMappers.PointXOfCurve = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, double>(_AreaCartesianSeriesView.PointMappers.Instance.ReadXOfCurve)));
            var ys = a.map(_AreaCartesianSeriesView.PointMappers.PointYOfCurve ?? (_AreaCartesianSeriesView.PointMappers.PointYOfCurve = new System.Func<GrapeCity.DataVisualization.Chart.IPoint, double>(_AreaCartesianSeriesView.PointMappers.Instance.Select)));
            var controlPoints = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
            _BezierCurveShape._calculateControlPoints(xs, ys, controlPoints, null, null);
            var curve = new _BezierCurveShape(xs, ys, controlPoints, default(System.Nullable<double>));
            return curve._getPoints();
        }

        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> ToStepLeftPoints(System.Collections.Generic.List<IPoint> a)
        {
            // Interpolates the step in data values, then converts each point through
            // _getDataPointAxisValue. The center and right variants differ only in the LineAspect
            // they pass.
            return _StepShapesUtility._interpolatePointDataValues(a, GrapeCity.DataVisualization.Options.LineAspect.StepLeft, false).map(new System.Func<GrapeCity.DataVisualization.Chart.IPoint, GrapeCity.DataVisualization.Chart.IPoint>(this.ToStepLeftAxisPoint));
        }

        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> ToStepCenterPoints(System.Collections.Generic.List<IPoint> a)
        {
            return _StepShapesUtility._interpolatePointDataValues(a, GrapeCity.DataVisualization.Options.LineAspect.StepCenter, false).map(new System.Func<GrapeCity.DataVisualization.Chart.IPoint, GrapeCity.DataVisualization.Chart.IPoint>(this.ToStepCenterAxisPoint));
        }

        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.IPoint> ToStepRightPoints(System.Collections.Generic.List<IPoint> a)
        {
            return _StepShapesUtility._interpolatePointDataValues(a, GrapeCity.DataVisualization.Options.LineAspect.StepRight, false).map(new System.Func<GrapeCity.DataVisualization.Chart.IPoint, GrapeCity.DataVisualization.Chart.IPoint>(this.ToStepRightAxisPoint));
        }

        /// <summary>
        /// Returns this view as the tooltip model when (x, y) lies inside any stored shape, else
        /// null.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            if (this.contains(new GrapeCity.DataVisualization.Chart.Point(x, y)))
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Uses the same polygon test as _hitTest and returns at the first shape that contains the
        /// point.
        /// </summary>
        public bool contains(IPoint point)
        {
            foreach (var area in this.seriesShapes)
            {
                if (_Util.IsPointInPolygon2(point, area._xs(), area._ys()))
                {
                    return true;
                }
            }

            return false;
        }

        public GrapeCity.DataVisualization.Chart.ITooltipContent _tooltipContent()
        {
            // Has no tooltip content of its own and returns null.
            return default(ITooltipContent);
        }

        /// <summary>
        /// Finds the pair of adjacent viewport point views that the point falls between. On polar
        /// plots it compares the point's angle with each view's vertical-axis value; on Cartesian
        /// plots it compares the point's coordinate along the category direction with the views'
        /// data points. Intervals are half-open, and their direction flips when the x scale is
        /// reversed.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IShapeSegment _findSegment(IPoint point)
        {
            var mapper = new _AreaCartesianSeriesView.AxisValueMapper();
            mapper.owner = this;
            if (this._getAxisMode() != GrapeCity.DataVisualization.Options.AxisMode.Cartesian)
            {
                var polarPointViews = this._viewportPointViews();
                // Fewer than two views can't form a segment.
                if (polarPointViews.Count < 2)
                {
                    return default(IShapeSegment);
                }

                mapper.axisView = this._ownerView._verticalAxisView();
                var cx = this._getCartesianGroupView()._cx();
                var cy = this._getCartesianGroupView()._cy();
                var angle = this.GetAngle(cx, cy, point);
                // The mapper binds this view and the vertical axis so GetAxisValue can be passed
                // to map.
                var values = polarPointViews.map(new System.Func<ICartesianPointView, System.Nullable<double>>(mapper.MapToAxisValue));
                for (var j = 0; j < values.Count - 1; j++)
                {
                    var startIndex = j;
                    var endIndex = j + 1;
                    var startValue = values.get(startIndex);
                    var endValue = values.get(endIndex);
                    if (this._getCartesianPlotView()._xAxisView()._scaleModel._getReversed())
                    {
                        if (startValue != null && endValue != null && startValue >= angle && angle > endValue)
                        {
                            return new _ShapeSegment(polarPointViews.get(startIndex), polarPointViews.get(endIndex));
                        }
                    }
                    else if (startValue != null && endValue != null && startValue <= angle && angle < endValue)
                    {
                        return new _ShapeSegment(polarPointViews.get(startIndex), polarPointViews.get(endIndex));
                    }
                }

                // When no interval contains the angle, the wrap-around segment from the last view
                // to the first is returned.
                return new _ShapeSegment(polarPointViews.get(polarPointViews.Count - 1), polarPointViews.get(0));
            }

            var pointViews = this._viewportPointViews();
            for (var i = 0; i < pointViews.Count - 1; i++)
            {
                var p1 = pointViews.get(i);
                var p2 = pointViews.get(i + 1);
                // c and d come from the upper y values via GetDataPoint.
                var c = this.GetDataPoint(p1);
                var d = this.GetDataPoint(p2);
                if (this._getCartesianPlotView()._xAxisView()._scaleModel._getReversed())
                {
                    if (this._swapAxes())
                    {
                        if (c.y <= point.y && point.y < d.y)
                        {
                            return new _ShapeSegment(p1, p2);
                        }
                    }
                    else if (c.x >= point.x && point.x > d.x)
                    {
                        return new _ShapeSegment(p1, p2);
                    }
                }
                else
                {
                    if (this._swapAxes())
                    {
                        if (c.y >= point.y && point.y > d.y)
                        {
                            return new _ShapeSegment(p1, p2);
                        }
                    }
                    else if (c.x <= point.x && point.x < d.x)
                    {
                        return new _ShapeSegment(p1, p2);
                    }
                }
            }

            return default(IShapeSegment);
        }

        /// <summary>
        /// Uses the upper y value, so range points are placed by their upper edge.
        /// </summary>
        private IPoint GetDataPoint(ICartesianPointView a)
        {
            var x = this._getCartesianGroupView()._getXScaleValue(a);
            var y = this._getCartesianGroupView()._getYScaleValue(a).upperY;
            return this._getCartesianGroupView()._getDataPointAxisValue(x, y);
        }

        /// <summary>
        /// Takes the x scale value when axes are swapped, otherwise the upper y, and passes it
        /// through the given axis's scale model. It returns whatever that scale gives for a null or
        /// out-of-range input.
        /// </summary>
        private System.Nullable<double> GetAxisValue(IAxisView a, ICartesianPointView b)
        {
            var shapeGroupView = this._getCartesianGroupView();
            System.Nullable<double> value;
            if (this._swapAxes())
            {
                value = shapeGroupView._getXScaleValue(b);
            }
            else {
                value = shapeGroupView._getYScaleValue(b).upperY;
            }

            return a._scaleModel._value(value);
        }

        /// <summary>
        /// Measures the angle around centre (a, b) with y taken as b - c.y, normalised to [0, 2π),
        /// and maps it into (1.5π, 3.5π]. The result grows clockwise on screen from just right of
        /// the top. A point directly right gives 2π, below 2.5π, left 3π and above 3.5π.
        /// </summary>
        private double GetAngle(double a, double b, IPoint c)
        {
            var angle = (GrapeCity.DataVisualization.TypeScript.Math.atan2(b - c.y, c.x - a) + 2 * GrapeCity.DataVisualization.TypeScript.Math.PI) % (2 * GrapeCity.DataVisualization.TypeScript.Math.PI);
            if (angle < GrapeCity.DataVisualization.TypeScript.Math.PI / 2)
            {
                return 2 * GrapeCity.DataVisualization.TypeScript.Math.PI - angle;
            }

            return 4 * GrapeCity.DataVisualization.TypeScript.Math.PI - angle;
        }

        private IPoint ToStepLeftAxisPoint(IPoint a)
        {
            return this._getCartesianGroupView()._getDataPointAxisValue(a.x, a.y);
        }

        private IPoint ToStepCenterAxisPoint(IPoint a)
        {
            return this._getCartesianGroupView()._getDataPointAxisValue(a.x, a.y);
        }

        private IPoint ToStepRightAxisPoint(IPoint a)
        {
            return this._getCartesianGroupView()._getDataPointAxisValue(a.x, a.y);
        }

        /// <summary>
        /// Predicate for List.every: index 0 always passes, and every later value must equal the
        /// one before it.
        /// </summary>
        private sealed class SegmentFilter
        {
            public System.Collections.Generic.List<double> segmentValues;
            public bool IsRepeatOfPrevious(double value, int index)
            {
                if (index == 0)
                {
                    return true;
                }

                return value == this.segmentValues.get(index - 1);
            }
        }

        /// <summary>
        /// Holds one shared instance and delegate fields that call sites fill on first use (the ??
        /// assignment pattern), so each delegate is created once and then reused.
        /// </summary>
        private sealed class PointMappers
        {
            public static readonly _AreaCartesianSeriesView.PointMappers Instance;
            public static System.Func<IPoint, double> PointX;
            public static System.Func<IPoint, double> PointY;
            public static System.Func<IAreaShape, IAreaShape> AreaShapeSelector;
            public static System.Func<IPoint, IPoint> PointCloner;
            public static System.Func<IPoint, double> PointXOfLine;
            public static System.Func<IPoint, double> PointYOfLine;
            public static System.Func<IPoint, double> PointXOfCurve;
            public static System.Func<IPoint, double> PointYOfCurve;
            static PointMappers()
            {
                Instance = new _AreaCartesianSeriesView.PointMappers();
            }

            public PointMappers()
            {
            }

            internal double ReadX(IPoint point)
            {
                return point.x;
            }

            internal double ReadY(IPoint point)
            {
                return point.y;
            }

            /// <summary>
            /// Returns null for any shape that isn't an _AreaShape.
            /// </summary>
            internal IAreaShape Select(IAreaShape shape)
            {
                return shape as _AreaShape;
            }

            internal IPoint ClonePoint(IPoint point)
            {
                return point.clone();
            }

            internal double ReadXOfLine(IPoint point)
            {
                return point.x;
            }

            internal double ReadYOfLine(IPoint point)
            {
                return point.y;
            }

            internal double ReadXOfCurve(IPoint point)
            {
                return point.x;
            }

            /// <summary>
            /// This overload reads y and is used as the y selector for Bezier points.
            /// </summary>
            internal double Select(IPoint point)
            {
                return point.y;
            }
        }

        /// <summary>
        /// Captures the owner view and an axis so GetAxisValue fits the single-argument Func that
        /// map needs.
        /// </summary>
        private sealed class AxisValueMapper
        {
            internal System.Nullable<double> MapToAxisValue(ICartesianPointView pointView)
            {
                return this.owner.GetAxisValue(this.axisView, pointView);
            }

            public _AreaCartesianSeriesView owner;
            public IAxisView axisView;
        }
    }
}
