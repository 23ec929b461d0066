/*
 * Draws one bar of a radial chart as an annular sector and answers hit tests, adorner points,
 * trackers and polyline samples for it. _layoutContent scales the point's x and y domain ranges
 * through the axis scale models into inner and outer radii and start and sweep angles, trading the
 * roles when axes are swapped. It stores them through setters that raise shapeChanged.
 * CalculateShapePath builds the outline through a stored callback and caches it until that flag is
 * raised, and _getXs and _getYs resample it and clear the flag. When the plot view supplies a
 * point space policy, that policy replaces the plain geometry.
 */
#pragma warning disable 1591
#pragma warning disable 1574

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// __barRadialCartesian视图
    /// 
    /// 圆弧
    /// </summary>
    public class _BarRadialCartesianPointView : _BaseBarCartesianPointView, IBarRadialCartesianPointView
    {
        /// <summary>
        /// Unscaled geometry written by _layoutContent through the setters; drawing, hit testing
        /// and path building apply _scale on top of radiusValue and innerRadiusValue. Angles are
        /// radians, as passed to cos and sin and compared with _PI2.
        /// </summary>
        private IPoint centerPoint;
        private double radiusValue;
        private double innerRadiusValue;
        private double startAngleValue;
        private double sweepAngleValue;
        /// <summary>
        /// Raised by any setter that receives a different value; only UpdatePolyline clears it, so
        /// until _getXs or _getYs runs, CalculateShapePath rebuilds the path on every call.
        /// </summary>
        private bool shapeChanged;
        /// <summary>
        /// Null when the layout object given to the constructor does not implement
        /// IBarDonutDataPointViewLayout; _layoutContent dereferences it only for a zero-sweep point
        /// on an unswapped chart.
        /// </summary>
        private readonly IBarDonutDataPointViewLayout donutLayout;
        /// <summary>
        /// Path last built by CalculateShapePath, reused while shapeChanged is false.
        /// </summary>
        private IPath cachedShapePath;
        /// <summary>
        /// Created once in the constructor and handed to rendering and hit testing so they can ask
        /// for the current path on demand.
        /// </summary>
        private IPathCalculateCallback shapePathCallback;
        private double? radialOffsetValue;

        /// <summary>
        /// When set, replaces the group's x offset as the factor that pushes the center outward
        /// along the bar's middle angle in _layoutContent; a NaN here falls back to 0, not to the
        /// group offset.
        /// </summary>
        public double? radialOffset
        {
            get { return radialOffsetValue; }
            set { radialOffsetValue = value; }
        }

        /// <summary>
        /// Until _layoutContent runs, the ring has zero radii and zero sweep around the origin.
        /// </summary>
        public _BarRadialCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IQueryInterface pointViewLayout, IPointStyleBuilder pointStyleBuilder)
 : base(ownerView, data, index, pointStyleBuilder)
        {
            centerPoint = new Point(0, 0);
            radiusValue = 0;
            innerRadiusValue = 0;
            startAngleValue = 0;
            sweepAngleValue = 0;
            shapeChanged = false;

            //检测布局对象是否可用
            donutLayout = pointViewLayout as IBarDonutDataPointViewLayout;

            //构造成员
            cachedShapePath = null;

            //构造计算回调
            shapePathCallback = CreateShapePathCallback();
        }

        /// <summary>
        /// Returns segmentCount + 1 evenly spaced points on the outer arc, then as many on the
        /// inner arc, or a single point at radius 0 on the middle angle when the inner radius is 0.
        /// Example: sweep 3 gives segmentCount 2 and angles start, start + 1.5 and start + 3, so 3
        /// outer plus 3 inner points, or 3 + 1 = 4 points for a pie slice. Unlike drawing, it reads
        /// the unscaled stored geometry.
        /// </summary>
        protected override System.Collections.Generic.List<IPoint> _createAdornerLocations()
        {
            System.Collections.Generic.List<IPoint> result;
            double segmentCount;
            IPoint center;
            double radius;
            double innerRadius;
            double startAngle;
            double sweepAngle;
            IPointSpacePolicy pointSpacePolicy = (_getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();

            center = _getCenter();
            radius = _getRadius();
            innerRadius = _getInnerRadius();
            startAngle = _getStartAngle();
            sweepAngle = _getSweep();

            // A zero sweep is treated as 1 radian only inside this method, so the points still
            // spread along an arc instead of collapsing onto one angle.
            if (sweepAngle == 0)
            {
                sweepAngle = 1;
            }

            // Thresholds are in radians: a sweep above 4 gives three segments, above 2 gives two,
            // anything else one.
            segmentCount = 1;
            if (sweepAngle > 4)
            {
                segmentCount = 3;
            }
            else if (sweepAngle > 2)
            {
                segmentCount = 2;
            }

            result = new System.Collections.Generic.List<IPoint>();

            // The fraction i / segmentCount runs from 0 to 1 inclusive, so both arc ends are
            // included.
            for (double i = 0; i <= segmentCount; i++)
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(result, new IPoint[] { GetPointCoordinate(startAngle + i / segmentCount * sweepAngle, radius, pointSpacePolicy, center, radius, innerRadius, startAngle, sweepAngle) });
            }

            if (innerRadius != 0)
            {
                for (double j = 0; j <= segmentCount; j++)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(result, new IPoint[] { GetPointCoordinate(startAngle + j / segmentCount * sweepAngle, innerRadius, pointSpacePolicy, center, radius, innerRadius, startAngle, sweepAngle) });
                }
            }
            else
            {
                GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPoint>(result, new IPoint[] { GetPointCoordinate(startAngle + sweepAngle / 2, 0, pointSpacePolicy, center, radius, innerRadius, startAngle, sweepAngle) });
            }

            return result;
        }

        /// <summary>
        /// With a space policy, the policy places the point on its spaced shape; otherwise this is
        /// a plain polar conversion around center, e.g. angle 0 and radius 10 give (center.x + 10,
        /// center.y).
        /// </summary>
        private IPoint GetPointCoordinate(double angle, double pointRadius, IPointSpacePolicy pointSpacePolicy, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle)
        {
            return pointSpacePolicy != null
                ? pointSpacePolicy._getPointCoordOnDonutShapeWithSpace(angle, pointRadius, center.x, center.y, radius, innerRadius, startAngle, sweepAngle)
                : new Point(center.x + GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * pointRadius, center.y + GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * pointRadius);
        }

        /// <summary>
        /// With a space policy active, a built path with no commands hides the point; otherwise the
        /// base decides. The call to GetShapePath may build and cache the path as a side effect.
        /// </summary>
        public override bool _isVisible()
        {
            IPointSpacePolicy pointSpacePolicy = (_getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
            IPath path = GetShapePath();

            if (pointSpacePolicy != null && path != null && path.commands.Count == 0)
            {
                return false;
            }

            return base._isVisible();
        }

        /// <summary>
        /// Uses the stored unscaled geometry, not the _scale-adjusted values used for drawing; it
        /// falls back to polar conversion both when no policy exists and when the policy returns
        /// null.
        /// </summary>
        public IPoint _getPointCoordOnDonutShape(double pointAngle, double pointRadius)
        {
            IPoint result = null;
            IPointSpacePolicy pointSpacePolicy = (_getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();

            if (pointSpacePolicy != null)
            {
                result = pointSpacePolicy._getPointCoordOnDonutShapeWithSpace(pointAngle, pointRadius, centerPoint.x, centerPoint.y, radiusValue, innerRadiusValue, startAngleValue, sweepAngleValue);
            }

            if (result == null)
            {
                result = new Point(centerPoint.x + GrapeCity.DataVisualization.TypeScript.Math.cos(pointAngle) * pointRadius, centerPoint.y + GrapeCity.DataVisualization.TypeScript.Math.sin(pointAngle) * pointRadius);
            }

            return result;
        }

        /// <summary>
        /// When a non-default gradient direction is configured and the current fill is a radial
        /// gradient, the gradient is replaced by one whose color stops are remapped to the ring's
        /// radii before the sector is drawn. The outer beginTransform and restoreTransform bracket
        /// that whole branch.
        /// </summary>
        public void _renderRadialBar(IRender render, IRenderContext context, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle,
        IPathCalculateCallback shapePathCalculateCallback)
        {
            // The callback is invoked once per draw; a null path selects the drawDonut route in
            // every branch below.
            IPath shapePath = shapePathCalculateCallback();
            GrapeCity.DataVisualization.Options.GradientFillDirection? gradientFillDirection = _getCartesianPlotView()._getDefinition()._plotConfigOption.gradientFillDirection;

            if (gradientFillDirection.HasValue
                && gradientFillDirection.Value != GrapeCity.DataVisualization.Options.GradientFillDirection.Default
                && render.fill is _RadialGradientColor)
            {
                _RadialGradientColor radialGradientBrush;
                System.Collections.Generic.List<IColorStop> newColorStops;
                IPoint centerPoint;
                IRadialGradientColor brush;
                double? brushOpacity;

                radialGradientBrush = (_RadialGradientColor)render.fill;
                render.beginTransform();
                // Stop positions are recomputed over the span from 0, or from the inner radius for
                // the InnerRadius direction, up to the outer radius.
                newColorStops = _GradientColorUtility._calcColorStopWithRadius(radialGradientBrush.colorStops, (gradientFillDirection == GrapeCity.DataVisualization.Options.GradientFillDirection.InnerRadius) ? innerRadius : 0, radius);
                centerPoint = new Point(0.5, 0.5);
                brush = new _RadialGradientColor(centerPoint, 0.5, centerPoint, 0.5, newColorStops);
                // fillOpacity is read before fill is replaced and written back afterwards, so the
                // previous opacity carries over onto the new brush.
                brushOpacity = render.fillOpacity;
                render.fill = brush;
                render.fillOpacity = brushOpacity;

                // A full turn with equal radii is drawn directly with drawDonut, skipping the
                // clipped fill below.
                if (radius == innerRadius && sweepAngle >= _Utility._PI2)
                {
                    render.drawDonut(center.x, center.y, radius, innerRadius, startAngle, sweepAngle, null, null);
                }
                else
                {
                    // Otherwise the gradient is painted as a full circle of the outer radius,
                    // clipped by a region built from the sector outline, with stroke set to none
                    // so only the fill shows inside the sector.
                    IRegion region;

                    if (shapePath == null)
                    {
                        IPath path = _PathBuilder._defaultPathBuilder._buildDonutSegment(center.x, center.y, radius, innerRadius, startAngle, sweepAngle);
                        region = RegionBuilder.defaultRegionBuilder.buildPathRegion(path);
                    }
                    else
                    {
                        region = RegionBuilder.defaultRegionBuilder.buildPathRegion(shapePath);
                    }

                    render.beginTransform();
                    render.stroke = _CssColor.NoneColor();
                    render.drawEllipse(center.x, center.y, radius, radius, region, null);
                    render.restoreTransform();
                    // Fill is then cleared and the outline drawn again, so this second pass draws
                    // the sector without any fill.
                    render.fill = _CssColor.NoneColor();

                    if (shapePath == null)
                    {
                        render.drawDonut(center.x, center.y, radius, innerRadius, startAngle, sweepAngle, null, null);
                    }
                    else
                    {
                        render.drawPath(shapePath, GrapeCity.DataVisualization.Options.PathFillType.Nonzero, GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, null);
                    }
                }

                render.restoreTransform();
                return;
            }

            // Without a gradient the sector is drawn once; a built path uses nonzero fill, butt
            // caps and miter joins.
            if (shapePath == null)
            {
                render.drawDonut(center.x, center.y, radius, innerRadius, startAngle, sweepAngle, null, null);
            }
            else
            {
                render.drawPath(shapePath, GrapeCity.DataVisualization.Options.PathFillType.Nonzero, GrapeCity.DataVisualization.Options.LineCap.Butt, GrapeCity.DataVisualization.Options.LineJoin.Miter, null, null);
            }
        }

        /// <summary>
        /// Tests against the space-adjusted shape: the point's squared distance from its center
        /// must lie between the squared inner and outer radii, inclusive, and its angle must be
        /// within half the sweep of the sector's middle angle. Example: start 0 and sweep π/2 give
        /// a half sweep of 45° and a middle of 45°; a point at 80° differs by 35°, so it is inside.
        /// A sweep of 2π or more gives a half sweep of at least 180°, so every angle passes.
        /// </summary>
        public bool _checkRadialBarContains(IPoint point, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle, IPathCalculateCallback shapePathCalculateCallback)
        {
            var donutShape = _calculateDonutShapeInfo(center.x, center.y, radius, innerRadius, startAngle, sweepAngle);

            // A null center, any NaN, or a negative radius in the adjusted shape means no hit.
            if (!IsValidDonutShape(donutShape))
            {
                return false;
            }

            // 判断点到中心的距离是否在内外半径之间
            double dx = point.x - donutShape.center.x;
            double dy = point.y - donutShape.center.y;
            // Squared distances are compared with squared radii, so no square root is needed.
            double d = dx * dx + dy * dy;
            double r2 = donutShape.innerRadius * donutShape.innerRadius;
            double rr2 = donutShape.radius * donutShape.radius;

            if (!(d >= r2))
            {
                return false;
            }
            if (!(d <= rr2))
            {
                return false;
            }

            // 判断点的角度是否在圆弧范围内
            double pathSweepAngleInDegree = donutShape.sweepAngle * 90.0 / GrapeCity.DataVisualization.TypeScript.Math.PI;
            // sweep * 90 / π on the previous line is half the sweep in degrees, and the middle
            // angle is the start plus that half.
            double pathStartAngleInDegree = NormalizeAngle(donutShape.startAngle * 180.0 / GrapeCity.DataVisualization.TypeScript.Math.PI + pathSweepAngleInDegree);
            // atan2(dy, dx) inverts the cos/sin placement used for points, giving the point's
            // angle in the same convention as startAngle.
            double tangle = GrapeCity.DataVisualization.TypeScript.Math.atan2(dy, dx) * 180.0 / GrapeCity.DataVisualization.TypeScript.Math.PI;

            // Normalizing the difference handles wrap-around: a middle of 170° and a point at
            // -170° differ by -20° rather than 340°.
            if (!(GrapeCity.DataVisualization.TypeScript.Math.abs(NormalizeAngle(pathStartAngleInDegree - tangle)) <= pathSweepAngleInDegree))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps an angle in degrees into [-180, 180). C# % keeps the sign of the dividend, so a
        /// negative input can land below -180 and needs one more 360: -270 gives -90 - 180 = -270,
        /// then 90. Likewise 190 gives 10 - 180 = -170, and 180 gives -180.
        /// </summary>
        private double NormalizeAngle(double angle)
        {
            double result = (angle + 180) % 360 - 180;

            if (result < -180)
            {
                result += 360;
            }

            return result;
        }

        /// <summary>
        /// Returns the policy's spaced shape when a point space policy exists; otherwise it returns
        /// the inputs unchanged, wrapped in a _DonutShape.
        /// </summary>
        public IDonutShape _calculateDonutShapeInfo(double viewCenterX, double viewCenterY, double viewRadius, double viewInnerRadius, double viewStartAngle, double viewSweepAngle)
        {
            IPointSpacePolicy pointSpacePolicy = (_getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();

            if (pointSpacePolicy != null)
            {
                return pointSpacePolicy._calculateDonutShapeInfoAfterSpace(viewCenterX, viewCenterY, viewRadius, viewInnerRadius, viewStartAngle, viewSweepAngle);
            }

            return new _DonutShape(new Point(viewCenterX, viewCenterY), viewRadius, viewInnerRadius, viewStartAngle, viewSweepAngle);
        }

        /// <summary>
        /// Rejects a null center, a NaN in any of the five values, and negative radii; zero radii
        /// and a zero sweep pass.
        /// </summary>
        private bool IsValidDonutShape(IDonutShape shape)
        {
            IPoint center = shape.center;
            double radius = shape.radius;
            double innerRadius = shape.innerRadius;
            double startAngle = shape.startAngle;
            double sweepAngle = shape.sweepAngle;

            if (center == null)
            {
                return false;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(center.x))
            {
                return false;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(center.y))
            {
                return false;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(radius))
            {
                return false;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(innerRadius))
            {
                return false;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(startAngle))
            {
                return false;
            }
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(sweepAngle))
            {
                return false;
            }
            if (radius < 0)
            {
                return false;
            }
            if (innerRadius < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The outer radius is multiplied by 1 + (_scale - 1) / 2 and the inner radius by 1 -
        /// (_scale - 1) / 2. Example: _scale 1.2 gives factors 1.1 and 0.9, so a 40–60 ring becomes
        /// 36–66; _scale 1 leaves it unchanged.
        /// </summary>
        public override IShape _shape()
        {
            IPoint center;
            double radius;
            double innerRadius;
            double startAngle;
            double sweepAngle;

            center = centerPoint;
            radius = this.radiusValue * ((_scale - 1) / 2 + 1);
            innerRadius = this.innerRadiusValue * (1 - (_scale - 1) / 2);
            startAngle = startAngleValue;
            sweepAngle = sweepAngleValue;

            return _calculateDonutShapeInfo(center.x, center.y, radius, innerRadius, startAngle, sweepAngle);
        }

        public IPoint _getCenter()
        {
            return centerPoint;
        }

        /// <summary>
        /// Null is ignored. The change flag is raised only on a real difference, but
        /// _afterShapeChanged runs on every non-null call; the stored value is value.clone() rather
        /// than the caller's instance.
        /// </summary>
        public void _setCenter(IPoint value)
        {
            if (value == null)
            {
                return;
            }

            if (centerPoint != null && !centerPoint.equalsWith(value))
            {
                shapeChanged = true;
            }

            centerPoint = value.clone();
            _afterShapeChanged();
        }

        public double _getRadius()
        {
            return radiusValue;
        }

        /// <summary>
        /// Null is ignored; the flag is raised only for a different value, while _afterShapeChanged
        /// runs whenever a value arrives.
        /// </summary>
        public void _setRadius(double? value)
        {
            if (!value.HasValue)
            {
                return;
            }

            if (this.radiusValue != value.Value)
            {
                shapeChanged = true;
            }

            this.radiusValue = value.Value;
            _afterShapeChanged();
        }

        public double _getInnerRadius()
        {
            return innerRadiusValue;
        }

        /// <summary>
        /// Negative values are clamped to 0 before the comparison, so passing -5 when 0 is stored
        /// raises no change.
        /// </summary>
        public void _setInnerRadius(double? value)
        {
            if (!value.HasValue)
            {
                return;
            }

            if (value < 0)
            {
                value = 0;
            }

            if (this.innerRadiusValue != value.Value)
            {
                shapeChanged = true;
            }

            this.innerRadiusValue = value.Value;
            _afterShapeChanged();
        }

        public double _getStartAngle()
        {
            return startAngleValue;
        }

        /// <summary>
        /// Same pattern as _setRadius, for the start angle in radians.
        /// </summary>
        public void _setStartAngle(double? value)
        {
            if (!value.HasValue)
            {
                return;
            }

            if (this.startAngleValue != value.Value)
            {
                shapeChanged = true;
            }

            this.startAngleValue = value.Value;
            _afterShapeChanged();
        }

        public double _getSweep()
        {
            return sweepAngleValue;
        }

        public void _setSweep(double? value)
        {
            if (!value.HasValue)
            {
                return;
            }

            if (this.sweepAngleValue != value.Value)
            {
                shapeChanged = true;
            }

            this.sweepAngleValue = value.Value;
            _afterShapeChanged();
        }

        /// <summary>
        /// Applies the same _scale factors as _shape and _draw before testing, so the hit area
        /// matches the drawn ring.
        /// </summary>
        public override bool _contains(IPoint point)
        {
            var center = centerPoint;
            var radius = this.radiusValue * ((_scale - 1) / 2 + 1);
            var innerRadius = this.innerRadiusValue * (1 - (_scale - 1) / 2);
            var startAngle = startAngleValue;
            var sweepAngle = sweepAngleValue;
            return _checkRadialBarContains(point, center, radius, innerRadius, startAngle, sweepAngle, shapePathCallback);
        }

        /// <summary>
        /// The base draw runs first; the sector follows with _scale applied to both radii and the
        /// angles unchanged.
        /// </summary>
        public override void _draw(IRender render, IRenderContext context)
        {
            base._draw(render, context);
            var center = centerPoint;
            var radius = this.radiusValue * ((_scale - 1) / 2 + 1);
            var innerRadius = this.innerRadiusValue * (1 - (_scale - 1) / 2);
            var startAngle = startAngleValue;
            var sweepAngle = sweepAngleValue;
            _renderRadialBar(render, context, center, radius, innerRadius, startAngle, sweepAngle, shapePathCallback);
        }

        /// <summary>
        /// Resampled lazily: the first call, or any call after a setter raised shapeChanged,
        /// rebuilds both _xs and _ys through UpdatePolyline.
        /// </summary>
        public override System.Collections.Generic.List<double> _getXs()
        {
            if (_xs == null || shapeChanged)
            {
                UpdatePolyline();
            }

            return _xs;
        }

        public override System.Collections.Generic.List<double> _getYs()
        {
            if (this._ys == null || shapeChanged)
            {
                UpdatePolyline();
            }

            return this._ys;
        }

        /// <summary>
        /// Clearing the flag here lets the paired getter reuse the fresh lists, and it ends
        /// CalculateShapePath's per-call rebuilds.
        /// </summary>
        private void UpdatePolyline()
        {
            IPolyline polyline;

            polyline = this.CreatePolyline();
            _setXs(polyline.InterpolatedXs);
            _setYs(polyline.InterpolatedYs);
            shapeChanged = false;
        }

        /// <summary>
        /// Binding CalculateShapePath into a delegate lets the render and hit-test helpers, which
        /// accept any callback, pull this view's current path.
        /// </summary>
        private IPathCalculateCallback CreateShapePathCallback()
        {
            return new IPathCalculateCallback(this.CalculateShapePath);
        }

        private IPath GetShapePath()
        {
            return shapePathCallback();
        }

        /// <summary>
        /// Prefers the policy's spaced segment; a missing policy or a null result falls back to the
        /// plain segment with the configured border radius.
        /// </summary>
        private IPath BuildShapePath(double centerX, double centerY, double radius, double innerRadius, double startAngle, double sweepAngle, GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius, IPointSpacePolicy pointSpacePolicy)
        {
            IPath result = null;

            if (pointSpacePolicy != null)
            {
                result = pointSpacePolicy._buildDonutSegmentWithSpace(centerX, centerY, radius, innerRadius, startAngle, sweepAngle, borderRadius);
            }

            if (result == null)
            {
                result = _PathUtility._buildDonutSegmentWithBorderRadius(centerX, centerY, radius, innerRadius, startAngle, sweepAngle, borderRadius);
            }

            return result;
        }

        /// <summary>
        /// A built path, which already carries the _scale factors, is sampled with the weights from
        /// CreateCommandWeights. Only when no path exists is the polyline made directly from the
        /// raw angles and radii. Both routes pass 200.
        /// </summary>
        private IPolyline CreatePolyline()
        {
            var path = GetShapePath();

            if (path != null)
            {
                var tt = this.CreateCommandWeights();

                return _PathUtility._createPtsFromPath(path, 200, tt);
            }

            return _Util.createPtsFromRadialBar(startAngleValue, sweepAngleValue + startAngleValue, this.radiusValue, this.innerRadiusValue, centerPoint, 200);
        }

        /// <summary>
        /// Gives each command type a weight for _createPtsFromPath: MoveTo and Close get 0,
        /// QuadraticCurveTo gets 5, and LineTo, CurveTo and Arc get 1. A new map is built on each
        /// call.
        /// </summary>
        private _Map<PathCommandType, double> CreateCommandWeights()
        {
            _Map<PathCommandType, double> commandWeights = new _Map<PathCommandType, double>();

            commandWeights._set(PathCommandType.MoveTo, 0);
            commandWeights._set(PathCommandType.LineTo, 1);
            commandWeights._set(PathCommandType.CurveTo, 1);
            commandWeights._set(PathCommandType.QuadraticCurveTo, 5);
            commandWeights._set(PathCommandType.Arc, 1);
            commandWeights._set(PathCommandType.Close, 0);

            return commandWeights;
        }

        /// <summary>
        /// 计算圆弧的布局
        /// </summary>
        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            double innerRadius;
            double outerRadius;
            double startAngle;
            double endAngle;
            double cx;
            double cy;
            double radius;
            double sweepAngle;
            double? centerOffset;
            bool isPie;
            double? xOffset;
            bool hasPositiveXOffset;
            IDonutShape donutShape;
            ICartesianGroupView groupView;
            IDataDomain domainX;
            IDataDomain domainY;
            IBarCartesianPlotView plotView;
            IAxisView xAxis;
            IAxisView yAxis;
            double? x0;
            double? x1;
            double? y0;
            double? y1;

            // The base layout runs first; the rest turns the point's domain into ring geometry.
            base._layoutContent(render, rectangle, context);

            domainX = _getXDomainValues(null);
            domainY = _getYDomainValues();
            groupView = _getCartesianGroupView();
            plotView = _getPlotView() as IBarCartesianPlotView;
            xAxis = groupView._xAxisView();
            yAxis = groupView._yAxisView();
            // Unswapped, the x values scale to radii and the y values to angles; swapped axes
            // trade these roles below.
            x0 = xAxis._scaleModel._value(domainX._min);
            x1 = xAxis._scaleModel._value(domainX._max);
            y0 = yAxis._scaleModel._value(domainY._min);
            y1 = yAxis._scaleModel._value(domainY._max);

            // If any end fails to scale, the point is hidden and all stored geometry is left as it
            // was.
            if (!x0.HasValue || !x1.HasValue || !y0.HasValue || !y1.HasValue
                || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x0)
                || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x1)
                || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(y0)
                || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(y1))
            {
                _visible = false;
                return;
            }

            // The x position is the domain midpoint, e.g. 1.5 to 2.3 gives 1.9; it is set only
            // when both ends exist.
            if (domainX._min.HasValue && domainX._max.HasValue)
            {
                double minX = _NativeExtension._toNonNullNumber(domainX._min, 0);
                double maxX = _NativeExtension._toNonNullNumber(domainX._max, 0);
                _setXPos(minX + (maxX - minX) / 2);
            }

            // Taking min and max makes the result independent of an axis that scales in reverse.
            innerRadius = GrapeCity.DataVisualization.TypeScript.Math.min(new double?[] { x0, x1 });
            outerRadius = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { x0, x1 });
            startAngle = GrapeCity.DataVisualization.TypeScript.Math.min(new double?[] { y0, y1 });
            endAngle = GrapeCity.DataVisualization.TypeScript.Math.max(new double?[] { y0, y1 });

            // With swapped axes the y domain supplies the radii and the x domain the angles.
            if (_swapAxes())
            {
                double swappedStart = startAngle;
                double swappedEnd = endAngle;
                startAngle = innerRadius;
                endAngle = outerRadius;
                innerRadius = swappedStart;
                outerRadius = swappedEnd;
            }

            // From here on, radius means the ring thickness, not the outer radius; the outer
            // radius is innerRadius + radius.
            radius = outerRadius - innerRadius;
            sweepAngle = endAngle - startAngle;

            // An unswapped bar is never thinner than 1, e.g. radii 40 and 40.4 become 40 to 41.
            if (!_swapAxes() && radius < 1)
            {
                radius = 1;
            }

            // Offset priority is radialOffset, then the group's x offset, then 0.
            centerOffset = radialOffset.HasValue ? radialOffset : groupView._getXOffset();
            if (!centerOffset.HasValue || GrapeCity.DataVisualization.TypeScript.Functions.isNaN(centerOffset))
            {
                centerOffset = 0d;
            }

            // The center is pushed out along the middle angle by offset × thickness; e.g. offset
            // 0.1, thickness 20 and a middle angle of 0 move it 2 units toward +x.
            cx = groupView._cx() + centerOffset.Value * GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle + sweepAngle / 2) * radius;
            cy = groupView._cy() + centerOffset.Value * GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle + sweepAngle / 2) * radius;
            isPie = plotView._isPie();
            xOffset = groupView._getXOffset();

            // For pies, a positive group x offset shrinks the thickness by that fraction after the
            // center offset has been computed, e.g. 0.2 turns 50 into 40.
            hasPositiveXOffset = xOffset.HasValue && !GrapeCity.DataVisualization.TypeScript.Functions.isNaN(xOffset) && xOffset.Value > 0;
            if (hasPositiveXOffset && isPie)
            {
                radius *= 1 - xOffset.Value;
            }

            donutShape = new _DonutShape(new Point(cx, cy), innerRadius + radius, innerRadius, startAngle, sweepAngle);

            // A zero-sweep point on an unswapped axis with equal, present y bounds gets its sweep
            // from donutLayout. Only the returned sweep is used: the center is recomputed with the
            // new middle angle, while the start angle and radii stay.
            if (!_swapAxes() && domainY._max == domainY._min && domainY._min.HasValue && sweepAngle == 0)
            {
                donutShape = donutLayout.layout(donutShape, _swapAxes());
                cx = groupView._cx() + centerOffset.Value * GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle + donutShape.sweepAngle / 2) * radius;
                cy = groupView._cy() + centerOffset.Value * GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle + donutShape.sweepAngle / 2) * radius;
            }

            // The setters compare with the stored values, so an unchanged layout leaves
            // shapeChanged as it was; a negative inner radius is stored as 0, while the outer
            // radius keeps its unclamped sum.
            _setCenter(new Point(cx, cy));
            _setRadius(innerRadius + radius);
            _setInnerRadius(innerRadius < 0 ? 0 : innerRadius);
            _setStartAngle(startAngle);
            _setSweep(donutShape.sweepAngle);

            // On each successful layout the view adds itself to the plot view's _visualViews.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IView>(groupView._getCartesianPlotView()._visualViews, new IView[] { this });
            _visible = true;
        }

        /// <summary>
        /// Computes this bar's nominal x interval in domain units; its length always equals width.
        /// It returns a NaN domain when either width cannot be computed.
        /// </summary>
        public override IDataDomain _getXDomainValues(double? widthRate = null)
        {
            IBarCartesianPlotView plotView = _getPlotView() as IBarCartesianPlotView;
            double? xValue = _getCartesianGroupView()._getXScaleValue(this);
            IDataDomain result = new _DataDomain(double.NaN, double.NaN);
            _BarCartesianSeriesView seriesView = _getCartesianSeriesView() as _BarCartesianSeriesView;
            string cluster = seriesView._getCluster();
            _BarExtension barExtension = _BarExtension._barExtension(plotView._cartesianCoordinateSystemView());
            double? barWidth = plotView.__getClusterWidth(_getCartesianSeriesView()._getCartesianSeriesDataModel());
            double? width;
            double? fullWidth;
            double barIndex;
            double offset;
            double clusterCount;

            // A NaN or missing cluster width falls back to the bar's own width.
            if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(barWidth) || !barWidth.HasValue)
            {
                barWidth = _getBarWidth();
            }

            width = plotView._getWidth(barExtension._clusterCount(cluster), barWidth.Value);
            // fullWidth is the width the same cluster count gets at a bar width of 1; the
            // unswapped interval starts half of it before xValue + offset.
            fullWidth = plotView._getWidth(barExtension._clusterCount(cluster), 1);

            if (!width.HasValue || !fullWidth.HasValue)
            {
                return result;
            }

            barIndex = seriesView._getBarIndexInCluster();
            offset = 0;
            clusterCount = barExtension._clusterCount(cluster);

            // Bars in a cluster are spread evenly: gap = (minDistance × barWidth − width × count)
            // / (count − 1), and bar i sits at firstOffset + (width + gap) × i. Example:
            // minDistance 1, barWidth 0.8 and two bars of width 0.3 give gap 0.2, firstOffset
            // −0.25, and offsets −0.25 and 0.25.
            if (clusterCount > 1)
            {
                double minDistance = plotView._minDistanceInDimensionValues() ?? 1;
                double gap = (minDistance * barWidth.Value - width.Value * clusterCount) / (clusterCount - 1);
                double firstOffset = (width.Value - minDistance * barWidth.Value) * 0.5;
                offset = firstOffset + (width.Value + gap) * barIndex;
            }

            if (!xValue.HasValue)
            {
                xValue = 0d;
            }

            // Unswapped example: xValue 2, offset 0, fullWidth 1 and width 0.8 give 1.5 to 2 +
            // (0.8 − 0.2) × 0.5 = 2.3.
            if (_swapAxes())
            {
                result._min = _getMinXValue(xValue.Value, offset, width.Value, barWidth.Value);
                result._max = _getMaxXValue(xValue.Value, offset, width.Value, barWidth.Value);
            }
            else
            {
                result._min = xValue.Value + offset - fullWidth.Value * 0.5;
                result._max = xValue.Value + offset + (width.Value - (fullWidth.Value - width.Value)) * 0.5;
            }

            return result;
        }

        /// <summary>
        /// 获取最小名义值
        /// </summary>
        protected virtual double _getMinXValue(double xValue, double xOffset, double width, double barWidth)
        {
            // Example: xValue 2, barWidth 0.8, offset 0 and width 0.8 give 2 − 0.1 − 0.4 = 1.5.
            return xValue - (1 - barWidth) / 2 + xOffset - width / 2;
        }

        /// <summary>
        /// 获取最大名义值
        /// </summary>
        protected virtual double _getMaxXValue(double xValue, double xOffset, double width, double barWidth)
        {
            // For the same arguments this is always width above _getMinXValue; with the example
            // values it gives 2.3.
            return xValue - (1 - barWidth) / 2 + xOffset + width / 2;
        }

        /// <summary>
        /// Collects the trackers of every configured tracker option in order; options that yield
        /// null or an empty list add nothing.
        /// </summary>
        public override System.Collections.Generic.List<ITracker> _tracker()
        {
            var result = new System.Collections.Generic.List<ITracker>();

            foreach (var option in _getDefinition()._plotConfigOption.trackers)
            {
                var t = _getTrackersWithOption(option);

                if (t != null && t.Count > 0)
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.forEach<ITracker>(t, a => GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<ITracker>(result, new ITracker[] { a }));
                }
            }

            return result;
        }

        /// <summary>
        /// Builds trackers from the unscaled geometry. x1 and x0 are the radial axis's inner and
        /// outer radii, so straight lines span the whole axis band. GetPointOnRadius(d, θ − 3π/2)
        /// lands on center + d·(cos θ, sin θ), which is why every angle passed to it here is
        /// shifted by threeHalfPI.
        /// </summary>
        protected override System.Collections.Generic.List<ITracker> _getTrackersWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
        {
            ICartesianPointDataModel pt;
            _DonutShape shape = _shape() as _DonutShape;
            IRadialAxisView xAxis = _getCartesianGroupView()._xAxisView() as IRadialAxisView;
            double x1 = xAxis._innerRadius * xAxis._radius;
            double x0 = xAxis._radius;
            double threeHalfPI = GrapeCity.DataVisualization.TypeScript.Math.PI * 3 / 2;
            GrapeCity.DataVisualization.Options.ITrackLineOption lineOption = option as GrapeCity.DataVisualization.Options.ITrackLineOption;

            // Area trackers yield nothing, and so does every type other than CrossY and the
            // default.
            if (option.type == GrapeCity.DataVisualization.Options.TrackerType.Area)
            {
                return null;
            }

            if (option.type == GrapeCity.DataVisualization.Options.TrackerType.CrossY)
            {
                // For CrossY, swapped axes get a straight line at the middle angle; otherwise a
                // circular line runs at mid-thickness across the axis's angular range.
                if (_swapAxes())
                {
                    var angle = this.startAngleValue + this.sweepAngleValue / 2 - threeHalfPI;
                    return new System.Collections.Generic.List<ITracker> { new _TrackStraightLine(lineOption, GetPointOnRadius(x1, angle), GetPointOnRadius(x0, angle), shape) };
                }

                var v2 = this.innerRadiusValue + (this.radiusValue - this.innerRadiusValue) / 2;
                return new System.Collections.Generic.List<ITracker> { new _RadialTrackLine(lineOption, this.centerPoint.x, this.centerPoint.y, v2, xAxis._startAngle(), xAxis._sweep, shape) };
            }

            if (option.type != default(GrapeCity.DataVisualization.Options.TrackerType))
            {
                return null;
            }

            // For the default type, a single-value point marks one edge, a range point marks both
            // edges, and other models yield nothing.
            pt = _getCartesianPointDataModel();

            if (pt is IXyValuePointDataModel)
            {
                // Alternate points mark the start side: the inner radius when swapped, the start
                // angle otherwise. Non-alternate points mark the end side: the outer radius or the
                // end angle.
                if (_isAlternate())
                {
                    if (_swapAxes())
                    {
                        return new System.Collections.Generic.List<ITracker> { new _RadialTrackLine(lineOption, this.centerPoint.x, this.centerPoint.y, this.innerRadiusValue, xAxis._startAngle(), xAxis._sweep, shape) };
                    }

                    return new System.Collections.Generic.List<ITracker> { new _TrackStraightLine(lineOption, GetPointOnRadius(x1, this.startAngleValue - threeHalfPI), GetPointOnRadius(x0, this.startAngleValue - threeHalfPI), shape) };
                }

                if (_swapAxes())
                {
                    return new System.Collections.Generic.List<ITracker> { new _RadialTrackLine(lineOption, this.centerPoint.x, this.centerPoint.y, this.radiusValue, xAxis._startAngle(), xAxis._sweep, shape) };
                }

                var endAngle = this.startAngleValue + this.sweepAngleValue - threeHalfPI;
                return new System.Collections.Generic.List<ITracker> { new _TrackStraightLine(lineOption, GetPointOnRadius(x1, endAngle), GetPointOnRadius(x0, endAngle), shape) };
            }

            if (!(pt is IRangeValuePointDataModel))
            {
                return null;
            }

            _DonutShape topShape;
            _DonutShape bottomShape;

            // A swapped range gets circles at the outer and inner radii, each tied to the outer or
            // inner half of the ring's thickness.
            if (_swapAxes())
            {
                topShape = new _DonutShape(this.centerPoint, this.radiusValue, this.innerRadiusValue + (this.radiusValue - this.innerRadiusValue) / 2, this.startAngleValue, this.sweepAngleValue);
                bottomShape = new _DonutShape(this.centerPoint, this.radiusValue - (this.radiusValue - this.innerRadiusValue) / 2, this.innerRadiusValue, this.startAngleValue, this.sweepAngleValue);
                return new System.Collections.Generic.List<ITracker>
                {
                    new _RadialTrackLine(lineOption, this.centerPoint.x, this.centerPoint.y, this.radiusValue, xAxis._startAngle(), xAxis._sweep, topShape),
                    new _RadialTrackLine(lineOption, this.centerPoint.x, this.centerPoint.y, this.innerRadiusValue, xAxis._startAngle(), xAxis._sweep, bottomShape)
                };
            }

            // An unswapped range gets lines at the end and start angles, tied to the later and
            // earlier halves of the sweep; e.g. start 0 and sweep 1 give halves 0.5–1 and 0–0.5.
            var borderAngle = this.startAngleValue + this.sweepAngleValue - threeHalfPI;
            topShape = new _DonutShape(this.centerPoint, this.radiusValue, this.innerRadiusValue, this.startAngleValue + this.sweepAngleValue / 2, this.sweepAngleValue / 2);
            bottomShape = new _DonutShape(this.centerPoint, this.radiusValue, this.innerRadiusValue, this.startAngleValue, this.sweepAngleValue / 2);
            IPoint beginPoint = this.GetPointOnRadius(x1, borderAngle);
            IPoint endPoint = this.GetPointOnRadius(x0, borderAngle);
            IPoint beginPoint1 = this.GetPointOnRadius(x1, this.startAngleValue - threeHalfPI);
            IPoint endPoint1 = this.GetPointOnRadius(x0, this.startAngleValue - threeHalfPI);

            var l0 = new _TrackStraightLine(lineOption, beginPoint, endPoint, topShape);
            var l1 = new _TrackStraightLine(lineOption, beginPoint1, endPoint1, bottomShape);
            return new System.Collections.Generic.List<ITracker> { l0, l1 };
        }

        /// <summary>
        /// The angle is measured from the −y direction toward +x, since x uses sin and y subtracts
        /// cos; e.g. angle 0 and distance 10 give (cx, cy − 10).
        /// </summary>
        private IPoint GetPointOnRadius(double distance, double angle)
        {
            return new Point(this.centerPoint.x + GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * distance, this.centerPoint.y - GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * distance);
        }

        /// <summary>
        /// A new manager with one radial attachment agent is created on each call.
        /// </summary>
        public override AttachmentAgentManager _getAttachmentAgentManager()
        {
            return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianRadialBarPointViewAttachmentAgent(this) });
        }

        /// <summary>
        /// No label view is made when the point has no data label.
        /// </summary>
        public override IDataLabelView _createDataLabelView(GrapeCity.DataVisualization.Options.IPlotConfigTextOption option)
        {
            var dataLabel = _dataLabel();

            if (dataLabel == null)
            {
                return null;
            }

            return new _RadialBarDataLabelView(this, dataLabel, option);
        }

        /// <summary>
        /// Built once by _buildRadialBackgroundShape and reused afterwards; later geometry changes
        /// do not rebuild it here.
        /// </summary>
        public override IShape _backgroundShape()
        {
            if (___backgroundShape == null)
            {
                ___backgroundShape = _buildRadialBackgroundShape();
            }

            return ___backgroundShape;
        }

        /// <summary>
        /// Returns this view for the three radial bar interface names; any other name goes to the
        /// base.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IRadialCartesianPointModel":
                case "IBarRadialCartesianPointView":
                case "IBarRadialCartesianPointShapeView":
                    return this;
            }

            return base.queryInterface(name);
        }

        /// <summary>
        /// Reads the policy and border radius on every call, but rebuilds only while shapeChanged
        /// is set or nothing is cached yet. The radii are scaled by _scale exactly as in _shape and
        /// _draw.
        /// </summary>
        private IPath CalculateShapePath()
        {
            IPointSpacePolicy pointSpacePolicy = (_getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
            GrapeCity.DataVisualization.Options.IBorderRadiusOption borderRadius = _getDefinition()._dvConfigOption.bar.borderRadius;

            if (shapeChanged || cachedShapePath == null)
            {
                IPoint center = centerPoint;
                double radius = this.radiusValue * ((_scale - 1) / 2 + 1);
                double innerRadius = this.innerRadiusValue * (1 - (_scale - 1) / 2);
                cachedShapePath = BuildShapePath(center.x, center.y, radius, innerRadius, startAngleValue, sweepAngleValue, borderRadius, pointSpacePolicy);
            }

            return cachedShapePath;
        }
    }
}
#pragma warning restore 1591
#pragma warning restore 1574
