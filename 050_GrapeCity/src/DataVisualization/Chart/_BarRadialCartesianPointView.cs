/*
 * Models one bar of a radial (polar) bar chart as a donut segment: the layout pass maps the bar's
 * x and y domains onto radius and angle and stores the centre, radii, start angle and sweep
 * through setters that mark the shape dirty. The outline path, the sampled polyline behind
 * `_getXs` and `_getYs`, and the hit test are all derived from these stored values, scaled by
 * `_scale`. When the plot supplies a point-space policy, geometry goes through it; otherwise plain
 * circle maths is used. The file also builds adorner points, crosshair trackers, data labels and
 * the attachment agent for the segment.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BarRadialCartesianPointView : _BaseBarCartesianPointView, IBarRadialCartesianPointView, IRadialCartesianPointModel {

		/// <summary>
		/// Centre of the donut the segment belongs to; it starts at (0, 0) and is replaced by a
		/// clone in `_setCenter`.
		/// </summary>
		private IPoint _center;

		private double _radius;

		private double _innerRadius;

		private double _startAngle;

		private double _sweep;

		/// <summary>
		/// Set by any setter that changes the geometry. It forces `CalculateShapePath` to rebuild
		/// and `_getXs`/`_getYs` to resample, and only `UpdatePoints` clears it.
		/// </summary>
		private bool _shapeDirty;

		private readonly IBarDonutDataPointViewLayout _pointViewLayout;

		/// <summary>
		/// Cached outline returned by `CalculateShapePath` while the shape is not dirty.
		/// </summary>
		private IPath _shapePath;

		private IPathCalculateCallback _shapePathCallback;

		/// <summary>
		/// Optional per-point explode factor. When null, `_layoutContent` falls back to the group's
		/// x offset.
		/// </summary>
		private double? _radialOffset;

		public double? radialOffset {
			get {
				return this._radialOffset;
			}
			set {
				this._radialOffset = value;
			}
		}

		public _BarRadialCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IQueryInterface pointViewLayout, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointStyleBuilder) {
			this._center = new Point(0d, 0d);
			this._radius = 0d;
			this._innerRadius = 0d;
			this._startAngle = 0d;
			this._sweep = 0d;
			this._shapeDirty = false;
			this._pointViewLayout = pointViewLayout as IBarDonutDataPointViewLayout;
			this._shapePath = null;
			// The callback is bound once here, so every later `Invoke` goes through
			// `CalculateShapePath` and its cache.
			this._shapePathCallback = this.CreateShapePathCallback();
		}

		/// <summary>
		/// Returns points on the outer arc, then on the inner arc or one point at the centre, for
		/// placing adorners. More segments are used for wider sweeps. For example, a sweep of 3
		/// radians gives 2 segments, which is 3 outer and 3 inner points at start, start+1.5 and
		/// start+3.
		/// </summary>
		protected override List<IPoint> _createAdornerLocations() {
			var policy = (this._getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
			var center = this._getCenter();
			var radius = this._getRadius();
			var innerRadius = this._getInnerRadius();
			var startAngle = this._getStartAngle();
			var sweep = this._getSweep();
			// A zero sweep would put every point at the same angle, so 1 radian is used instead.
			if(sweep == 0d) {
				sweep = 1d;
			}
			double segments = 1d;
			if(sweep > 4d) {
				segments = 3d;
			} else if(sweep > 2d) {
				segments = 2d;
			}
			var locations = new List<IPoint>();
			for(double i = 0d; i <= segments; i++) {
				var angle = startAngle + i / segments * sweep;
				ArrayExtension.push<IPoint>(locations, new IPoint[] { this.GetPointOnDonut(angle, radius, policy, center, radius, innerRadius, startAngle, sweep) });
			}
			if(innerRadius != 0d) {
				for(double i = 0d; i <= segments; i++) {
					var angle = startAngle + i / segments * sweep;
					ArrayExtension.push<IPoint>(locations, new IPoint[] { this.GetPointOnDonut(angle, innerRadius, policy, center, radius, innerRadius, startAngle, sweep) });
				}
			} else {
				ArrayExtension.push<IPoint>(locations, new IPoint[] { this.GetPointOnDonut(startAngle + sweep / 2d, 0d, policy, center, radius, innerRadius, startAngle, sweep) });
			}
			return locations;
		}

		/// <summary>
		/// Uses the space policy's geometry when the plot has one; otherwise the point lies at
		/// `distance` from the centre along `angle`, in the cos/sin convention.
		/// </summary>
		private IPoint GetPointOnDonut(double angle, double distance, IPointSpacePolicy policy, IPoint center, double radius, double innerRadius, double startAngle, double sweep) {
			if(policy != null) {
				return policy._getPointCoordOnDonutShapeWithSpace(angle, distance, center.x, center.y, radius, innerRadius, startAngle, sweep);
			}
			return new Point(center.x + Math.cos(angle) * distance, center.y + Math.sin(angle) * distance);
		}

		/// <summary>
		/// With a space policy, an outline with no commands means spacing left nothing to draw, so
		/// the point is reported as hidden before the base check runs.
		/// </summary>
		public override bool _isVisible() {
			var policy = (this._getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
			var shapePath = this.GetShapePath();
			if(policy != null && shapePath != null && shapePath.commands.Count == 0) {
				return false;
			}
			return base._isVisible();
		}

		/// <summary>
		/// Same as `GetPointOnDonut` but with the stored, unscaled geometry. It also falls back to
		/// plain trigonometry when the policy returns null.
		/// </summary>
		public IPoint _getPointCoordOnDonutShape(double pointAngle, double pointRadius) {
			IPoint point = null;
			var policy = (this._getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
			if(policy != null) {
				point = policy._getPointCoordOnDonutShapeWithSpace(pointAngle, pointRadius, this._center.x, this._center.y, this._radius, this._innerRadius, this._startAngle, this._sweep);
			}
			if(point == null) {
				point = new Point(this._center.x + Math.cos(pointAngle) * pointRadius, this._center.y + Math.sin(pointAngle) * pointRadius);
			}
			return point;
		}

		/// <summary>
		/// Draws the segment from the outline the callback supplies, or from a plain donut when
		/// that is null. A non-default gradient direction combined with a radial gradient fill
		/// takes a separate path: the colour stops are remapped to the ring's radii, the segment is
		/// clipped and filled, and then it is stroked without fill.
		/// </summary>
		public void _renderRadialBar(IRender render, IRenderContext context, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle, IPathCalculateCallback shapePathCalculateCallback) {
			var shapePath = shapePathCalculateCallback.Invoke();
			var fillDirection = this._getCartesianPlotView()._getDefinition()._plotConfigOption.gradientFillDirection;
			if(fillDirection.HasValue && fillDirection != GradientFillDirection.Default && render.fill is _RadialGradientColor) {
				var gradient = render.fill as _RadialGradientColor;
				render.beginTransform();
				// Stops are spread from the inner radius when the direction is `InnerRadius` and
				// from the centre otherwise, out to the outer radius.
				var colorStops = _GradientColorUtility._calcColorStopWithRadius(gradient.colorStops, fillDirection == GradientFillDirection.InnerRadius ? innerRadius : 0d, radius);
				var gradientCenter = new Point(0.5, 0.5);
				var radialGradient = new _RadialGradientColor(gradientCenter, 0.5, gradientCenter, 0.5, colorStops);
				// The opacity is read before `fill` is replaced and then assigned back after it.
				var fillOpacity = render.fillOpacity;
				render.fill = radialGradient;
				render.fillOpacity = fillOpacity;
				// A full circle whose two radii are equal is drawn directly as a donut, without
				// clipping.
				if(radius == innerRadius && sweepAngle >= _Utility._PI2) {
					render.drawDonut(center.x, center.y, radius, innerRadius, startAngle, sweepAngle, null, null);
				} else {
					IRegion clipRegion;
					if(shapePath != null) {
						clipRegion = RegionBuilder.defaultRegionBuilder.buildPathRegion(shapePath);
					} else {
						var segment = _PathBuilder._defaultPathBuilder._buildDonutSegment(center.x, center.y, radius, innerRadius, startAngle, sweepAngle);
						clipRegion = RegionBuilder.defaultRegionBuilder.buildPathRegion(segment);
					}
					// A full ellipse with no stroke is filled inside the clip region, which leaves
					// only the segment coloured by the remapped gradient.
					render.beginTransform();
					render.stroke = _CssColor._none();
					render.drawEllipse(center.x, center.y, radius, radius, clipRegion, null);
					render.restoreTransform();
					// With fill cleared, the second draw only strokes the outline over the filled
					// area.
					render.fill = _CssColor._none();
					if(shapePath != null) {
						render.drawPath(shapePath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
					} else {
						render.drawDonut(center.x, center.y, radius, innerRadius, startAngle, sweepAngle, null, null);
					}
				}
				render.restoreTransform();
				return;
			}
			if(shapePath != null) {
				render.drawPath(shapePath, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
			} else {
				render.drawDonut(center.x, center.y, radius, innerRadius, startAngle, sweepAngle, null, null);
			}
		}

		/// <summary>
		/// Hit test in polar terms. The point must lie between the inner and outer radii, compared
		/// as squares to avoid a square root, and its angle must lie within half the sweep of the
		/// segment's middle angle. For example, with start 0 and sweep π/2, the middle is 45° and
		/// the half sweep is 45°, so a point at 80° differs by -35° and counts as inside.
		/// </summary>
		public bool _checkRadialBarContains(IPoint point, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle, IPathCalculateCallback shapePathCalculateCallback) {
			var shape = this._calculateDonutShapeInfo(center.x, center.y, radius, innerRadius, startAngle, sweepAngle);
			if(!this.IsValidDonutShape(shape)) {
				return false;
			}
			var dx = point.x - shape.center.x;
			var dy = point.y - shape.center.y;
			var distanceSquared = dx * dx + dy * dy;
			var innerSquared = shape.innerRadius * shape.innerRadius;
			var outerSquared = shape.radius * shape.radius;
			// Written as negated comparisons so that a NaN distance is rejected as well.
			if(!(distanceSquared >= innerSquared) || !(distanceSquared <= outerSquared)) {
				return false;
			}
			// Converts the sweep from radians to degrees and halves it in one step, since
			// sweep·90/π equals (sweep·180/π)/2.
			var halfSweep = shape.sweepAngle * 90d / Math.PI;
			var middleAngle = this.NormalizeAngle(shape.startAngle * 180d / Math.PI + halfSweep);
			var pointAngle = Math.atan2(dy, dx) * 180d / Math.PI;
			return Math.abs(this.NormalizeAngle(middleAngle - pointAngle)) <= halfSweep;
		}

		/// <summary>
		/// The shape after the space policy has shrunk or moved it, or the given values unchanged
		/// when there is no policy.
		/// </summary>
		public IDonutShape _calculateDonutShapeInfo(double viewCenterX, double viewCenterY, double viewRadius, double viewInnerRadius, double viewStartAngle, double viewSweepAngle) {
			var policy = (this._getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
			if(policy != null) {
				return policy._calculateDonutShapeInfoAfterSpace(viewCenterX, viewCenterY, viewRadius, viewInnerRadius, viewStartAngle, viewSweepAngle);
			}
			return new _DonutShape(new Point(viewCenterX, viewCenterY), viewRadius, viewInnerRadius, viewStartAngle, viewSweepAngle);
		}

		/// <summary>
		/// Rejects a null centre, any NaN value and negative radii. Zero radii and zero sweep pass.
		/// </summary>
		private bool IsValidDonutShape(IDonutShape shape) {
			var center = shape.center;
			var radius = shape.radius;
			var innerRadius = shape.innerRadius;
			var startAngle = shape.startAngle;
			var sweepAngle = shape.sweepAngle;
			if(center == null || Functions.isNaN(center.x) || Functions.isNaN(center.y) || Functions.isNaN(radius) || Functions.isNaN(innerRadius) || Functions.isNaN(startAngle) || Functions.isNaN(sweepAngle)) {
				return false;
			}
			if(radius < 0d) {
				return false;
			}
			if(innerRadius < 0d) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Scaling grows the outer radius and shrinks the inner one by half the scale delta each.
		/// For example, scale 1.2 multiplies the outer radius by 1.1 and the inner radius by 0.9.
		/// </summary>
		public override IShape _shape() {
			var center = this._center;
			var radius = this._radius * ((this._scale - 1d) / 2d + 1d);
			var innerRadius = this._innerRadius * (1d - (this._scale - 1d) / 2d);
			var startAngle = this._startAngle;
			var sweep = this._sweep;
			return this._calculateDonutShapeInfo(center.x, center.y, radius, innerRadius, startAngle, sweep);
		}

		public IPoint _getCenter() {
			return this._center;
		}

		/// <summary>
		/// A null value is ignored. The value is cloned so later changes to the caller's point
		/// cannot alter the stored centre.
		/// </summary>
		public void _setCenter(IPoint value) {
			if(value == null) {
				return;
			}
			if(this._center != null && !this._center.equalsWith(value)) {
				this._shapeDirty = true;
			}
			this._center = value.clone();
			this._afterShapeChanged();
		}

		public double _getRadius() {
			return this._radius;
		}

		/// <summary>
		/// Each geometry setter ignores null and marks the shape dirty only on a real change, but
		/// calls `_afterShapeChanged` every time.
		/// </summary>
		public void _setRadius(double? value) {
			if(!value.HasValue) {
				return;
			}
			if(this._radius != value) {
				this._shapeDirty = true;
			}
			this._radius = value.Value;
			this._afterShapeChanged();
		}

		public double _getInnerRadius() {
			return this._innerRadius;
		}

		public void _setInnerRadius(double? value) {
			if(!value.HasValue) {
				return;
			}
			// A negative inner radius is clamped to 0, which keeps `IsValidDonutShape` from
			// rejecting the shape later.
			if(value < 0d) {
				value = 0d;
			}
			if(this._innerRadius != value) {
				this._shapeDirty = true;
			}
			this._innerRadius = value.Value;
			this._afterShapeChanged();
		}

		public double _getStartAngle() {
			return this._startAngle;
		}

		public void _setStartAngle(double? value) {
			if(!value.HasValue) {
				return;
			}
			if(this._startAngle != value) {
				this._shapeDirty = true;
			}
			this._startAngle = value.Value;
			this._afterShapeChanged();
		}

		public double _getSweep() {
			return this._sweep;
		}

		public void _setSweep(double? value) {
			if(!value.HasValue) {
				return;
			}
			if(this._sweep != value) {
				this._shapeDirty = true;
			}
			this._sweep = value.Value;
			this._afterShapeChanged();
		}

		/// <summary>
		/// Tests against the same scaled radii that `_draw` uses, so hits match the drawn size.
		/// </summary>
		public override bool _contains(IPoint point) {
			var center = this._center;
			var radius = this._radius * ((this._scale - 1d) / 2d + 1d);
			var innerRadius = this._innerRadius * (1d - (this._scale - 1d) / 2d);
			var startAngle = this._startAngle;
			var sweep = this._sweep;
			return this._checkRadialBarContains(point, center, radius, innerRadius, startAngle, sweep, this._shapePathCallback);
		}

		/// <summary>
		/// Maps an angle in degrees into [-180, 180). C# `%` keeps the sign of the dividend, hence
		/// the extra step. For example, -190 gives (-10 % 360) - 180 = -190, which is then
		/// corrected to 170.
		/// </summary>
		private double NormalizeAngle(double angle) {
			var result = (angle + 180d) % 360d - 180d;
			if(result < -180d) {
				result += 360d;
			}
			return result;
		}

		public override void _draw(IRender render, IRenderContext context) {
			base._draw(render, context);
			var center = this._center;
			var radius = this._radius * ((this._scale - 1d) / 2d + 1d);
			var innerRadius = this._innerRadius * (1d - (this._scale - 1d) / 2d);
			var startAngle = this._startAngle;
			var sweep = this._sweep;
			this._renderRadialBar(render, context, center, radius, innerRadius, startAngle, sweep, this._shapePathCallback);
		}

		/// <summary>
		/// The coordinate lists are resampled lazily, either on first use or after any geometry
		/// change.
		/// </summary>
		public override List<double> _getXs() {
			if(this._xs == null || this._shapeDirty) {
				this.UpdatePoints();
			}
			return this._xs;
		}

		public override List<double> _getYs() {
			if(this._ys == null || this._shapeDirty) {
				this.UpdatePoints();
			}
			return this._ys;
		}

		/// <summary>
		/// Both lists come from one polyline, so they always have matching lengths. Clearing the
		/// dirty flag here also lets `CalculateShapePath` reuse its cache afterwards.
		/// </summary>
		private void UpdatePoints() {
			var polyline = this.CreatePolyline();
			this._setXs(polyline._xs);
			this._setYs(polyline._ys);
			this._shapeDirty = false;
		}

		private IPathCalculateCallback CreateShapePathCallback() {
			return new IPathCalculateCallback(this.CalculateShapePath);
		}

		private IPath GetShapePath() {
			return this._shapePathCallback.Invoke();
		}

		private IPath BuildDonutSegmentPath(double centerX, double centerY, double radius, double innerRadius, double startAngle, double sweep, IBorderRadiusOption borderRadius, IPointSpacePolicy policy) {
			IPath path = null;
			if(policy != null) {
				path = policy._buildDonutSegmentWithSpace(centerX, centerY, radius, innerRadius, startAngle, sweep, borderRadius);
			}
			if(path == null) {
				path = _PathUtility._buildDonutSegmentWithBorderRadius(centerX, centerY, radius, innerRadius, startAngle, sweep, borderRadius);
			}
			return path;
		}

		/// <summary>
		/// Samples 200 points from the outline when one exists; otherwise it samples the radial bar
		/// directly from the stored, unscaled angles and radii.
		/// </summary>
		private IPolyline CreatePolyline() {
			var shapePath = this.GetShapePath();
			if(shapePath != null) {
				var weights = this.CreateCommandWeights();
				return _PathUtility._createPtsFromPath(shapePath, 200, weights);
			}
			return _Util.createPtsFromRadialBar(this._startAngle, this._sweep + this._startAngle, this._radius, this._innerRadius, this._center, 200);
		}

		/// <summary>
		/// Per-command weights passed to the path sampler: moves and closes get 0, quadratic curves
		/// get 5 and every other drawing command gets 1.
		/// </summary>
		private _Map<PathCommandType, double> CreateCommandWeights() {
			var weights = new _Map<PathCommandType, double>();
			weights._set(PathCommandType.MoveTo, 0d);
			weights._set(PathCommandType.LineTo, 1d);
			weights._set(PathCommandType.CurveTo, 1d);
			weights._set(PathCommandType.QuadraticCurveTo, 5d);
			weights._set(PathCommandType.Arc, 1d);
			weights._set(PathCommandType.Close, 0d);
			return weights;
		}

		/// <summary>
		/// Maps the bar's x domain to radii and its y domain to angles through the axis scales;
		/// `_swapAxes` exchanges the two roles. It then computes the exploded centre and stores the
		/// geometry. Any missing or NaN scale value hides the point and stops the layout.
		/// </summary>
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
			base._layoutContent(render, rectangle, context);
			var xDomain = this._getXDomainValues(null);
			var yDomain = this._getYDomainValues();
			var groupView = this._getCartesianGroupView();
			var plotView = this._getPlotView() as IBarCartesianPlotView;
			var xAxisView = groupView._xAxisView();
			var yAxisView = groupView._yAxisView();
			var xStart = xAxisView._scaleModel._value(xDomain._min);
			var xEnd = xAxisView._scaleModel._value(xDomain._max);
			var yStart = yAxisView._scaleModel._value(yDomain._min);
			var yEnd = yAxisView._scaleModel._value(yDomain._max);
			if(!xStart.HasValue || !xEnd.HasValue || !yStart.HasValue || !yEnd.HasValue || Functions.isNaN(xStart) || Functions.isNaN(xEnd) || Functions.isNaN(yStart) || Functions.isNaN(yEnd)) {
				this._visible = false;
				return;
			}
			if(xDomain._min.HasValue && xDomain._max.HasValue) {
				var minX = _NativeExtension._toNonNullNumber(xDomain._min, 0d);
				var maxX = _NativeExtension._toNonNullNumber(xDomain._max, 0d);
				// The x position is the middle of the x domain.
				this._setXPos(minX + (maxX - minX) / 2d);
			}
			double innerRadius = Math.min(xStart, xEnd);
			double outerRadius = Math.max(xStart, xEnd);
			double startAngle = Math.min(yStart, yEnd);
			double endAngle = Math.max(yStart, yEnd);
			if(this._swapAxes()) {
				var swappedStart = startAngle;
				var swappedEnd = endAngle;
				startAngle = innerRadius;
				endAngle = outerRadius;
				innerRadius = swappedStart;
				outerRadius = swappedEnd;
			}
			var thickness = outerRadius - innerRadius;
			var sweep = endAngle - startAngle;
			// Without swapped axes, a bar is kept at least 1 unit thick so that tiny values stay
			// visible.
			if(!this._swapAxes() && thickness < 1d) {
				thickness = 1d;
			}
			var offset = this.radialOffset;
			if(!offset.HasValue) {
				offset = groupView._getXOffset();
			}
			if(!offset.HasValue || Functions.isNaN(offset)) {
				offset = 0d;
			}
			// The centre moves outward along the middle angle by `offset` times the thickness. For
			// example, offset 0.1 with thickness 50 moves it 5 units.
			var centerX = groupView._cx() + offset.Value * Math.cos(startAngle + sweep / 2d) * thickness;
			var centerY = groupView._cy() + offset.Value * Math.sin(startAngle + sweep / 2d) * thickness;
			var isPie = plotView._isPie();
			var xOffset = groupView._getXOffset();
			// In pie mode a positive group offset also thins the ring. For example, thickness 100
			// with offset 0.1 becomes 90. The centre above was computed from the thickness before
			// this reduction.
			if(xOffset.HasValue && !Functions.isNaN(xOffset) && xOffset > 0d && isPie) {
				thickness *= 1d - xOffset.Value;
			}
			IDonutShape donutShape = new _DonutShape(new Point(centerX, centerY), innerRadius + thickness, innerRadius, startAngle, sweep);
			// A zero-width y domain leaves no sweep, so the point layout supplies one and the
			// centre is recomputed along the new middle angle.
			if(!this._swapAxes() && yDomain._max == yDomain._min && yDomain._min.HasValue && sweep == 0d) {
				donutShape = this._pointViewLayout.layout(donutShape, this._swapAxes());
				centerX = groupView._cx() + offset.Value * Math.cos(startAngle + donutShape.sweepAngle / 2d) * thickness;
				centerY = groupView._cy() + offset.Value * Math.sin(startAngle + donutShape.sweepAngle / 2d) * thickness;
			}
			this._setCenter(new Point(centerX, centerY));
			this._setRadius(innerRadius + thickness);
			this._setInnerRadius(innerRadius < 0d ? 0d : innerRadius);
			this._setStartAngle(startAngle);
			this._setSweep(donutShape.sweepAngle);
			// The view registers itself with the plot's visual views only after a successful
			// layout.
			ArrayExtension.push<IView>(groupView._getCartesianPlotView()._visualViews, new IView[] { this });
			this._visible = true;
		}

		/// <summary>
		/// Computes this bar's slot inside its cluster. With more than one bar per cluster, the
		/// bars are spread evenly across minDistance·barWidth. For example, with minDistance 1,
		/// barWidth 0.8, 2 bars and width 0.3: gap 0.2, step 0.2, start -0.25, so bar 0 is offset
		/// by -0.25 and bar 1 by +0.25.
		/// </summary>
		public override IDataDomain _getXDomainValues(double? widthRate = null) {
			var plotView = this._getPlotView() as IBarCartesianPlotView;
			var xValue = this._getCartesianGroupView()._getXScaleValue(this);
			IDataDomain domain = new _DataDomain(double.NaN, double.NaN);
			var seriesView = this._getCartesianSeriesView() as _BarCartesianSeriesView;
			var cluster = seriesView._getCluster();
			var barExtension = _BarExtension._barExtension(plotView._cartesianCoordinateSystemView());
			var barWidth = plotView.__getClusterWidth(this._getCartesianSeriesView()._getCartesianSeriesDataModel());
			if(Functions.isNaN(barWidth) || !barWidth.HasValue) {
				barWidth = this._getBarWidth();
			}
			var width = plotView._getWidth(barExtension._clusterCount(cluster), barWidth.Value);
			var fullWidth = plotView._getWidth(barExtension._clusterCount(cluster), 1d);
			// Without a width the domain stays NaN on both ends.
			if(!width.HasValue || !fullWidth.HasValue) {
				return domain;
			}
			double barIndex = seriesView._getBarIndexInCluster();
			double xOffset = 0d;
			double clusterCount = barExtension._clusterCount(cluster);
			if(clusterCount > 1d) {
				var minDistance = plotView._minDistanceInDimensionValues();
				// Falls back to a spacing of 1 when the plot reports none.
				if(!minDistance.HasValue) {
					minDistance = 1d;
				}
				double? gap = minDistance * barWidth - width * clusterCount;
				double step = gap.Value / (clusterCount - 1d);
				double? start = (width - minDistance * barWidth) * 0.5;
				xOffset = (start + (width + step) * barIndex).Value;
			}
			if(!xValue.HasValue) {
				xValue = 0d;
			}
			if(this._swapAxes()) {
				domain._min = this._getMinXValue(xValue.Value, xOffset, width.Value, barWidth.Value);
				domain._max = this._getMaxXValue(xValue.Value, xOffset, width.Value, barWidth.Value);
			} else {
				// In the non-swapped case the domain starts half a full-width slot before the
				// offset position and ends at (2·width − fullWidth)/2 after it.
				domain._min = xValue + xOffset - fullWidth * 0.5;
				domain._max = xValue + xOffset + (width - (fullWidth - width)) * 0.5;
			}
			return domain;
		}

		/// <summary>
		/// Centres a bar of `width` on its offset slot inside the band left after removing the (1 −
		/// barWidth) padding.
		/// </summary>
		protected virtual double _getMinXValue(double xValue, double xOffset, double width, double barWidth) {
			return xValue - (1d - barWidth) * 0.5 + xOffset - width * 0.5;
		}

		protected virtual double _getMaxXValue(double xValue, double xOffset, double width, double barWidth) {
			return xValue - (1d - barWidth) * 0.5 + xOffset + width * 0.5;
		}

		/// <summary>
		/// Gathers the trackers produced for each configured tracker option into one flat list.
		/// </summary>
		public override List<ITracker> _tracker() {
			var result = new List<ITracker>();
			foreach(var option in this._getDefinition()._plotConfigOption.trackers) {
				var trackers = this._getTrackersWithOption(option);
				if(trackers != null && trackers.Count > 0) {
					ArrayExtension.forEach<ITracker>(trackers, (ITracker a) => { ArrayExtension.push<ITracker>(result, new ITracker[] { a }); });
				}
			}
			return result;
		}

		/// <summary>
		/// Builds crosshair trackers either as straight radial lines between the axis's inner and
		/// outer radii, or as arcs around the centre. The axis inner radius is stored as a fraction
		/// of the axis radius, hence the product.
		/// </summary>
		protected override List<ITracker> _getTrackersWithOption(ITrackerOption option) {
			var shape = this._shape() as _DonutShape;
			var axisView = this._getCartesianGroupView()._xAxisView() as IRadialAxisView;
			var innerRadius = axisView._innerRadius * axisView._radius;
			var outerRadius = axisView._radius;
			var lineOption = option as ITrackLineOption;
			if(option.type == TrackerType.Area) {
				return null;
			}
			if(option.type == TrackerType.CrossY) {
				if(this._swapAxes()) {
					// Subtracting 3π/2 converts a cos/sin angle for `GetPointAtAngle`, which uses
					// sin for x and -cos for y. The result is again centre + (cos a, sin
					// a)·distance.
					var middleAngle = this._startAngle + this._sweep / 2d - Math.PI * 3d / 2d;
					return new List<ITracker> { new _TrackStraightLine(lineOption, this.GetPointAtAngle(innerRadius, middleAngle), this.GetPointAtAngle(outerRadius, middleAngle), shape) };
				}
				// Without swapped axes, the horizontal crosshair is an arc through the middle of
				// the ring's thickness.
				var middleRadius = this._innerRadius + (this._radius - this._innerRadius) / 2d;
				return new List<ITracker> { new _RadialTrackLine(lineOption, this._center.x, this._center.y, middleRadius, axisView._startAngle(), axisView._sweep, shape) };
			}
			if(option.type != TrackerType.CrossX) {
				return null;
			}
			var dataModel = this._getCartesianPointDataModel();
			if(dataModel is IXyValuePointDataModel) {
				// For alternate XY points the tracker marks the inner edge (swapped) or the start
				// angle; otherwise it marks the outer edge or the end angle.
				if(this._isAlternate()) {
					if(this._swapAxes()) {
						return new List<ITracker> { new _RadialTrackLine(lineOption, this._center.x, this._center.y, this._innerRadius, axisView._startAngle(), axisView._sweep, shape) };
					}
					return new List<ITracker> { new _TrackStraightLine(lineOption, this.GetPointAtAngle(innerRadius, this._startAngle - Math.PI * 3d / 2d), this.GetPointAtAngle(outerRadius, this._startAngle - Math.PI * 3d / 2d), shape) };
				}
				if(this._swapAxes()) {
					return new List<ITracker> { new _RadialTrackLine(lineOption, this._center.x, this._center.y, this._radius, axisView._startAngle(), axisView._sweep, shape) };
				}
				var endAngle = this._startAngle + this._sweep - Math.PI * 3d / 2d;
				return new List<ITracker> { new _TrackStraightLine(lineOption, this.GetPointAtAngle(innerRadius, endAngle), this.GetPointAtAngle(outerRadius, endAngle), shape) };
			}
			if(!(dataModel is IRangeValuePointDataModel)) {
				return null;
			}
			// Range points get two trackers, one per range end. With swapped axes each arc owns
			// half the ring's thickness as its shape.
			if(this._swapAxes()) {
				var outerShape = new _DonutShape(this._center, this._radius, this._innerRadius + (this._radius - this._innerRadius) / 2d, this._startAngle, this._sweep);
				var innerShape = new _DonutShape(this._center, this._radius - (this._radius - this._innerRadius) / 2d, this._innerRadius, this._startAngle, this._sweep);
				return new List<ITracker> {
					new _RadialTrackLine(lineOption, this._center.x, this._center.y, this._radius, axisView._startAngle(), axisView._sweep, outerShape),
					new _RadialTrackLine(lineOption, this._center.x, this._center.y, this._innerRadius, axisView._startAngle(), axisView._sweep, innerShape)
				};
			}
			var lastAngle = this._startAngle + this._sweep - Math.PI * 3d / 2d;
			// Without swapped axes, each end line owns half of the sweep, so the end tracker
			// covers the later half and the start tracker the earlier half.
			var endShape = new _DonutShape(this._center, this._radius, this._innerRadius, this._startAngle + this._sweep / 2d, this._sweep / 2d);
			var startShape = new _DonutShape(this._center, this._radius, this._innerRadius, this._startAngle, this._sweep / 2d);
			var endInner = this.GetPointAtAngle(innerRadius, lastAngle);
			var endOuter = this.GetPointAtAngle(outerRadius, lastAngle);
			var startInner = this.GetPointAtAngle(innerRadius, this._startAngle - Math.PI * 3d / 2d);
			var startOuter = this.GetPointAtAngle(outerRadius, this._startAngle - Math.PI * 3d / 2d);
			return new List<ITracker> {
				new _TrackStraightLine(lineOption, endInner, endOuter, endShape),
				new _TrackStraightLine(lineOption, startInner, startOuter, startShape)
			};
		}

		/// <summary>
		/// Measures the angle clockwise from straight up in screen coordinates: angle 0 gives the
		/// point directly above the centre.
		/// </summary>
		private IPoint GetPointAtAngle(double distance, double angle) {
			var x = this._center.x + Math.sin(angle) * distance;
			var y = this._center.y - Math.cos(angle) * distance;
			return new Point(x, y);
		}

		public override AttachmentAgentManager _getAttachmentAgentManager() {
			return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianRadialBarPointViewAttachmentAgent(this) });
		}

		/// <summary>
		/// Returns null when the point has no data label.
		/// </summary>
		public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option) {
			var dataLabel = this._dataLabel();
			if(dataLabel == null) {
				return null;
			}
			return new _RadialBarDataLabelView(this, dataLabel, option);
		}

		/// <summary>
		/// The background shape is built once and then reused.
		/// </summary>
		public override IShape _backgroundShape() {
			if(this.___backgroundShape == null) {
				this.___backgroundShape = this._buildRadialBackgroundShape();
			}
			return this.___backgroundShape;
		}

		/// <summary>
		/// The three radial interface names resolve to this view; any other name goes to the base
		/// class.
		/// </summary>
		public override IQueryInterface queryInterface(string name) {
			if(name == "IBarRadialCartesianPointView") {
				return this;
			}
			if(name == "IRadialCartesianPointModel") {
				return this;
			}
			if(name == "IBarRadialCartesianPointShapeView") {
				return this;
			}
			return base.queryInterface(name);
		}

		/// <summary>
		/// Rebuilds the outline at the scaled radii when the shape is dirty or was never built;
		/// otherwise it returns the cached path. The cache does not track `_scale` or border-radius
		/// changes by itself, only the dirty flag.
		/// </summary>
		private IPath CalculateShapePath() {
			var policy = (this._getPlotView() as IBarCartesianPlotView)._getPointSpacePolicy();
			var borderRadius = this._getDefinition()._dvConfigOption.bar.borderRadius;
			if(this._shapeDirty || this._shapePath == null) {
				var center = this._center;
				var radius = this._radius * ((this._scale - 1d) / 2d + 1d);
				var innerRadius = this._innerRadius * (1d - (this._scale - 1d) / 2d);
				var startAngle = this._startAngle;
				var sweep = this._sweep;
				this._shapePath = this.BuildDonutSegmentPath(center.x, center.y, radius, innerRadius, startAngle, sweep, borderRadius, policy);
			}
			return this._shapePath;
		}
	}
}
