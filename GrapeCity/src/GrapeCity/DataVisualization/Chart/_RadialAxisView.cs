/*
 * Lays out and draws one axis of a polar chart. It is either a straight radius axis running out
 * from the centre along the start angle (horizontal orientation) or a circular axis whose scale
 * values are angles in radians. The centre, radius, inner radius fraction, sweep and start angle
 * are set on the view from outside. _measure then reports the thickness the axis needs and stores
 * the largest label size in _annoSize, which _getAxisHeight and _shape read later. _layoutContent
 * places labels, ticks, grid lines and the title in that order and then hides overlapping labels;
 * _renderContentGroup draws the results. A set origin angle or origin radius replaces the computed
 * start angle or radius when labels, ticks, grid lines and the radius axis line are placed.
 */
using System;

namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;

    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;


	/// <internalapi/>
	public class _RadialAxisView : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, IRadialAxisView {
		/// <summary>
		/// Kept in radians relative to the top of the circle; _startAngle adds 3π/2, so a stored 0
		/// points straight up when y grows downward.
		/// </summary>
		private double startAngleRad;
		/// <summary>
		/// Null means unset; when set, it is used directly as the angle in radians for placing
		/// labels, ticks, grid lines and the radius axis line.
		/// </summary>
		private double? originAngleValue;
		/// <summary>
		/// Null means unset; when set, it replaces the radius at which the circular axis line, its
		/// ticks and its labels are placed.
		/// </summary>
		private double? originRadiusValue;
		/// <summary>
		/// Written at the end of _measure and dereferenced by _getAxisHeight, so _shape must not
		/// run before the first _measure.
		/// </summary>
		protected ISize _annoSize;
		private double axisLabelHeightValue;
		private double axisSizeValue;
		private double cxValue;
		private double cyValue;
		private double radiusValue;
		private double innerRadiusValue;
		private double sweepValue;
		/// <summary>
		/// Added to tick values before they are mapped to a distance, and only on the radius
		/// (horizontal) axis.
		/// </summary>
		private double radiusOffset;
		/// <summary>
		/// After _measure this holds label height plus the larger tick height plus label padding.
		/// It excludes the axis line width and the title.
		/// </summary>
		public double _axisLabelHeight {
			get { return axisLabelHeightValue; }
			set { axisLabelHeightValue = value; }
		}
		public _RadialAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView, definition) {
			radiusOffset = 0;
			this._axisLabelHeight = 0;
			_axisSize = 0;
			startAngleRad = 0;
			// Default sweep is the full circle, 2π.
			sweepValue = _Utility._PI2;
			innerRadiusValue = 0;
		}
		public double _getStartAngleDegree() {
			// Converts the stored radians back to degrees, e.g. π/2 gives 90.
			return startAngleRad * 180 / TypeScript.Math.PI;
		}
		public void _setStartAngleDegree(double value) { //angle: degree
			// For example, 90 degrees is stored as π/2, which _startAngle turns into 2π, pointing
			// along +x.
			startAngleRad = value * Math.PI / 180;
		}
		public double _startAngle() {
			// Shifts by 3π/2 so that degree 0 maps to the top of the circle; e.g. a stored 0
			// returns 3π/2, whose sine is -1.
			return startAngleRad + Math.PI * 3 / 2;
		}
		public double? _getOriginAngle() {
			return this.originAngleValue;
		}
		public void _setOriginAngle(double? value) {
			this.originAngleValue = value;
		}
		public double? _getOriginRadius() {
			return this.originRadiusValue;
		}
		public void _setOriginRadius(double? value) {
			this.originRadiusValue = value;
		}
		///<summary>
		///whether radial axis value is reversed or not.
		///When set to true, the inside of circle done is highest and the outside is lowest.
		///</summary>
		protected override bool _getScaleReversed() {
			// Read straight from the axis option, with no orientation-specific adjustment.
			return _definition._option.reversed;
		}
		public override IShape _shape() {
			// Builds a rectangle whose length is the radius segment from innerRadius*radius to
			// radius, centred on that segment's midpoint and moved sideways by half the axis
			// height. For example, radius 100 and innerRadius 0.2 give a length of 80 centred 60
			// from the centre.
			double startAngle = this._startAngle(),
			axisLineHrShift = (1 - _innerRadius) * _radius,
			axisHeight = _getAxisHeight(),
			cx = (_cx + (Math.cos(startAngle) * (_radius - axisLineHrShift / 2)) + Math.sin(startAngle) * axisHeight / 2),
			cy = (_cy + Math.sin(startAngle) * (_radius - axisLineHrShift / 2) - Math.cos(startAngle) * axisHeight / 2);

			return new _RectangleShape(cx, cy, axisLineHrShift, axisHeight, startAngle);
		}
		protected double _getAxisHeight() {
			// A NaN label angle is treated as 0. The label's extent across the axis is the rotated
			// box height w·|sin|+h·|cos|; e.g. a 40×10 label at 90° gives 40.
			double correctedAngle = (double)this._getCorrectAngle().Value, correctedAngleRad, tickHrH, tickHdH,
				labelRH,
				labelPadding;
			IPaddingOption padding;
			// degree to radian
			correctedAngleRad = Math.PI + (Functions.isNaN(correctedAngle) ? 0 : correctedAngle * Math.PI / 180);
			// non-major height
			tickHrH = this._getTickHeightBelowAxis(this._majorTicks(), this._majorTickSize());
			tickHdH = this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize());
			padding = _labelStyle().padding;
			// Only the top padding is counted here, whereas _measure adds top plus bottom.
			labelPadding = padding == null ? _definition._getDefaultLabelPadding() : padding.top.value;
			// label
			labelRH = _annoSize.width * Math.abs(Math.sin(correctedAngleRad)) + _annoSize.height * Math.abs(Math.cos(correctedAngleRad));
			// Label extent plus the taller of the major and minor ticks below the axis, plus one
			// padding.
			return labelRH
			+ Math.Max(tickHrH, tickHdH)
			+ labelPadding;
		}
		public double _axisSize {
			get { return axisSizeValue; }
			set { axisSizeValue = value; }
		}
		public double _cx {
			get { return cxValue; }
			set { cxValue = value; }
		}
		public double _cy {
			get { return cyValue; }
			set { cyValue = value; }
		}
		public double _innerRadius {
			get { return innerRadiusValue; }
			set { innerRadiusValue = value; }
		}
		public double _radius {
			get { return radiusValue; }
			set { radiusValue = value; }
		}
		public double _sweep {
			get { return sweepValue; }
			set { sweepValue = value; }
		}
		protected override IAxisTitleView _createTitleView() {
			return new _RadialAxisTitleView(this);
		}
		protected override IAxisTickLabelView _createAxisTickLabelView(string label, double tick, DataValueType value) {
			// The radius axis gets a radial label view; the angular axis reuses the line-axis
			// label view.
			if(this._orientation() == Orientation.Horizontal) {
				return new _RadialAxisLabelView(this, label, tick, value);
			}
			else {
				return new _LineAxisLabelView(this, label, tick, value, null);
			}
		}
		public double _getRadiusOffset() {
			return this.radiusOffset;
		}
		public void _setRadiusOffset(double value) {
			this.radiusOffset = value;
		}
		protected void _overlapAxis(IRenderContext context) {
			// First pass: each visible label hides the labels after it for as long as they
			// intersect it, stopping at the first one that does not. Labels hidden here are
			// skipped when the loop reaches them.
			var axisLabels = this._labelViews();
			var axisLabelsCount = axisLabels.Count;
			for(int i = 0; i < axisLabelsCount; ++i) {
				var item = axisLabels[i];
				if(item == null) continue;
				if(!item._isVisible()) continue;

				for(int j = i + 1; j < axisLabelsCount; ++j) {
					var next = axisLabels[j];
					if(next == null || !_ShapeUtil._whetherIntersect(item._getRotatedRectangle(), next._getRotatedRectangle())) {
						break;
					}
					next._visible = false;
				}
			}
			// Because the labels run round the circle, the last label is also hidden when it
			// overlaps the first.
			if(axisLabelsCount >= 2
				&& _ShapeUtil._whetherIntersect(axisLabels[0]._getRotatedRectangle(), axisLabels[axisLabelsCount - 1]._getRotatedRectangle())) {
				axisLabels[axisLabelsCount - 1]._visible = false;
			}

			// The second pass runs only when the context asks for cross-axis overlap checks.
			if(!context._checkOverlap) {
				return;
			}
			// Labels that pass _checkOverlap are gathered in the temporary list during the loop
			// and appended to context._axisLabels only after it; the temporary list is then reset.
			context._tmpAxisLabels = new List<_RectangleShape>();
			for(int i = 0; i < axisLabels.Count; ++i) {
				var item = axisLabels[i];
				if(item == null) continue;
				if(!item._isVisible()) continue;
				if(item._getRotatedRectangle() == null) continue;

				if(this._checkOverlap(context, item._getRotatedRectangle(), this._overlappingLabels()) == false) {
					TypeScript.ArrayExtension.push<_RectangleShape>(context._tmpAxisLabels, item._getRotatedRectangle());
					continue;
				}

				item._visible = false;
			}
			foreach(var labelRectangle in context._tmpAxisLabels) {
				TypeScript.ArrayExtension.push<_RectangleShape>(context._axisLabels, labelRectangle);
			}
			context._tmpAxisLabels = new List<_RectangleShape>();
		}
		/// <summary>
		/// Returns the stroke width only when the axis line is enabled and the width is above 1. A
		/// width of 1 or less, null or NaN gives 0, e.g. 1 gives 0 and 2.5 gives 2.5.
		/// </summary>
		public double _getAxisLineWidth() {
			var visible = this._definition._option.axisLine;
			if(visible) {
				double? lineWidth = this._definition._option.lineStyle.strokeWidth;
				if(lineWidth.HasValue && !Functions.isNaN(lineWidth) && lineWidth > 1) {
					return (double)lineWidth.Value;
				}
			}
			return 0;
		}
		public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize) {
			// Refreshes the scale so the ticks used for label measurement are current.
			_scaleModel._scale._refresh();

			// The outer transform carries axis style and text style; the inner one adds label
			// style and is restored before the title is measured.
			render.beginTransform();
			_OptionUtility._applyStyleOption(render, this._style());
			_OptionUtility._applyTextStyleOption(render, this._textStyle());

			ISize resultSize, annoSize;
			IAxisTitleView titleView;
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, this._labelStyle());

			var angle = this._getCorrectAngle();
			resultSize = new Size(0, 0);
			annoSize = this._calculateMaxLabelSize(render);
			if(this._labels() != AxisPosition.None) {
				double axisRotationOffestHeight = annoSize.height;
				// A null, 0 or NaN angle keeps the plain label height; otherwise the rotated
				// bounding height is used.
				if(angle.HasValue && angle.Value != 0 && !Functions.isNaN(angle.Value)) {
					var radian = (double)angle.Value * Math.PI / 180;
					var width = annoSize.width;
					var height = annoSize.height;
					axisRotationOffestHeight = width * Math.abs(Math.sin(radian)) + height * Math.abs(Math.cos(radian));
				}
				resultSize.height += axisRotationOffestHeight;
				this._axisLabelHeight = axisRotationOffestHeight;
			}
			else {
				this._axisLabelHeight = 0;
			}

			resultSize.height += this._getAxisLineWidth();
			var maximumTickHeight = Math.Max(this._getTickHeightBelowAxis(this._majorTicks(), this._majorTickSize()), this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize()));
			resultSize.height += maximumTickHeight;
			this._axisLabelHeight += maximumTickHeight;
			render.restoreTransform();

			titleView = this._titleView();
			if(titleView != null) {
				render.beginTransform();
				_OptionUtility._applyTextStyleOption(render, this._titleStyle());
				var titleSize = titleView._measure(render, suggestedSize).Size;
				resultSize.height += titleSize.height;
				render.restoreTransform();
			}

			var padding = this._labelStyle().padding;
			// Padding counts top plus bottom, or twice the default when no padding is configured.
			var annoPaddingTop = padding != null ? padding.top.value + padding.bottom.value : _definition._getDefaultLabelPadding() * 2;
			// Padding is added only when labels are shown and have a nonzero height.
			if(this._labels() != AxisPosition.None && this._axisLabelHeight != 0) {
				resultSize.height += annoPaddingTop;
				this._axisLabelHeight += annoPaddingTop;
			}
			render.restoreTransform();
			// _annoSize is stored even when the position is None, although the returned size is
			// then 0×0.
			this._annoSize = annoSize;
			if(this._position() == AxisPosition.None) {
				return new _AxisViewMetricsResult(new Size(0, 0), null, null, null, null);
			}
			return new _AxisViewMetricsResult(resultSize, null, null, null, null);
		}
		/// <summary>
		/// Measures the largest label under the axis style, text style and label style without
		/// changing any view state.
		/// </summary>
		public ISize _measureMaxLabelSize(IRender render) {
			render.beginTransform();
			_OptionUtility._applyStyleOption(render, this._definition._option.style);
			_OptionUtility._applyTextStyleOption(render, this._textStyle());
			_OptionUtility._applyTextStyleOption(render, this._labelStyle());
			var size = this._calculateMaxLabelSize(render);
			render.restoreTransform();
			return size;
		}
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context) {
			// Order matters: the scale is refreshed before labels, and overlap resolution runs
			// last because it uses the rotated rectangles set during label layout.
			this._updateRectangle(rectangle);

			var title = this._titleView();
			if(title != null) {
				title._visible = true;
			}

			// The four view lists are emptied so that repeated layouts do not accumulate old tick
			// and grid views.
			TypeScript.ArrayExtension.setLength<IGridLineView>(this._majorGridLineViews(), 0);
			TypeScript.ArrayExtension.setLength<IGridLineView>(this._minorGridLineViews(), 0);
			TypeScript.ArrayExtension.setLength<IAxisTickView>(this._majorTickViews(), 0);
			TypeScript.ArrayExtension.setLength<IAxisTickView>(this._minorTickViews(), 0);

			this._scaleModel._scale._refresh();
			this._layoutLabelViews(render, rectangle, context);
			this._layoutTickViews(render, rectangle, context);
			this._layoutGridLineViews(render, rectangle, context);
			this._layoutTitleView(render, rectangle, context);

			if(this._overlappingLabels() != OverlappingLabels.Show) {
				this._overlapAxis(context);
			}
		}
		protected void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context) {
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, this._textStyle());
			_OptionUtility._applyTextStyleOption(render, this._labelStyle());
			var axisLabelViews = this._majorTickLabelViews();
			var startAngle = this._startAngle();
			// The origin angle, when set, replaces the computed start angle for every label.
			var originAngle = _getOriginAngle();
			if(originAngle.HasValue) {
				originAngle = _getOriginAngle();
				startAngle = originAngle.Value;
			}
			var angle = (double)this._getCorrectAngle().Value;
			// Near places labels, ticks and offsets on the positive side (outside the circle, or
			// to the left of the ray); other positions flip the sign.
			var withScale = this._position() == AxisPosition.Near;
			var tHeight = this._getTickHeightBelowAxis(this._majorTicks(), this._majorTickSize());
			var tDepth = this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize());
			var tMaxheight = Math.Max(tHeight, tDepth);
			var textPadding = this._labelStyle().padding;
			var axisLineWidth = this._getAxisLineWidth();
			var isHorizontal = this._orientation() == Orientation.Horizontal;
			// The circular axis sits at the outer radius for Near and at innerRadius*radius
			// otherwise, unless an origin radius overrides it.
			var positionRadius = withScale ? this._radius : this._innerRadius * this._radius;
			var originRadius = _getOriginRadius();
			if(originRadius.HasValue) {
				originRadius = _getOriginRadius();
				positionRadius = originRadius.Value;
			}
			// The line width moves the label base outward for Near and inward otherwise, clamped
			// at the centre; e.g. positionRadius 1 and width 3 give 0.
			var axisRadius = withScale ? positionRadius + axisLineWidth : positionRadius - axisLineWidth;
			if(axisRadius < 0) {
				axisRadius = 0;
			}

			foreach(IAxisTickLabelView axisLabelView in axisLabelViews) {
				// label view's _axisView and _tick have been set in _refresh
				ISize labelSize = axisLabelView._measure(render, null).Size;
				// With labels set to None the views are still laid out, but with zero size.
				if(this._labels() == AxisPosition.None) {
					labelSize.width = 0;
					labelSize.height = 0;
				}

				var tick = axisLabelView.tick;
				if(isHorizontal) {
					// Radius axis: the tick plus the radius offset is mapped to a distance from
					// the centre, and the point is taken along the start-angle ray.
					var tickValue = this._scaleModel._value(tick + this._getRadiusOffset());
					if(!tickValue.HasValue || Functions.isNaN(tickValue)) {
						axisLabelView._visible = false;
						continue;
					}
					var tickValueR = (double)tickValue.Value;
					var x = Math.cos(startAngle) * tickValueR + this._cx;
					var y = Math.sin(startAngle) * tickValueR + this._cy;
					var labelPadding = textPadding == null ? _definition._getDefaultLabelPadding() : textPadding.top.value;
					// Half extents are used here because the label is positioned by its centre.
					var correctedAngleRad = Math.PI + (double.IsNaN(angle) ? 0 : _Util.degree2Rad(angle));
					var labelHeight = labelSize.width / 2 * Math.abs(Math.sin(correctedAngleRad)) +
						labelSize.height / 2 * Math.abs(Math.cos(correctedAngleRad));
					// (sin, -cos) is the normal to the ray. The label centre is pushed along it
					// past ticks, padding, half the label extent and the line width, and Near
					// chooses the side.
					var labelX = x + Math.sin(startAngle) * (tMaxheight + labelPadding + labelHeight + axisLineWidth) * (withScale ? 1 : -1);
					var labelY = y - Math.cos(startAngle) * (tMaxheight + labelPadding + labelHeight + axisLineWidth) * (withScale ? 1 : -1);
					// With a NaN angle the text runs at ray angle -90°; e.g. the default start
					// angle of 270° gives 180°.
					var textAngle = _Util.rad2Degree(startAngle) + (double.IsNaN(angle) ? -90 : angle);
					axisLabelView._setRotatedRectangle(new _RectangleShape(labelX, labelY, labelSize.width, labelSize.height,
						_Util.degree2Rad(textAngle)));

					var point = new Point(labelX, labelY);
					axisLabelView._setTextAngle(textAngle);
					axisLabelView._setTextLocation(point);

					axisLabelView._layout(render, new Rect(labelX - labelSize.width / 2,
						labelY - labelSize.height / 2, labelSize.width, labelSize.height), context);
				}
				else {
					// Angular axis: the scale maps the tick to an angle in radians.
					var labelAngle = this._scaleModel._value(tick);
					if(!labelAngle.HasValue || Functions.isNaN(labelAngle)) {
						axisLabelView._visible = false;
						continue;
					}
					var labelRad = labelAngle.Value;
					var labelPadding = textPadding == null ? _definition._getDefaultLabelPadding() : textPadding.bottom.value;
					double x, y;
					// The label centre first sits on the tick's ray, just beyond the axis for Near
					// or just inside it otherwise.
					if(withScale) {
						x = this._cx + Math.cos(labelRad) * (axisRadius + tMaxheight + labelPadding);
						y = this._cy + Math.sin(labelRad) * (axisRadius + tMaxheight + labelPadding);
					}
					else {
						x = this._cx + Math.cos(labelRad) * (axisRadius - tMaxheight - labelPadding);
						y = this._cy + Math.sin(labelRad) * (axisRadius - tMaxheight - labelPadding);
					}

					// Each corner of the rotated label box is projected onto the ray through the
					// centre (slope tan rounded to 2 decimals), and its distance to the centre is
					// measured.
					var rotatedRect = new _RectangleShape(x, y, labelSize.width, labelSize.height, angle * Math.PI / 180);
					var corners = new List<IPoint>() { rotatedRect.leftTop, rotatedRect.rightTop, rotatedRect.rightBottom, rotatedRect.leftBottom };
					var distances = TypeScript.ArrayExtension.map<double, IPoint>(
						TypeScript.ArrayExtension.map<IPoint, IPoint>(corners,
							p => this._projectPoint(p, _Utility._toFixed(Math.tan(labelRad % _Utility._PI2), 2, false), this._cx, this._cy)),
						this._getDistanceToCenter);

					var minDistance = Math.min(TypeScript.ArrayExtension.toArray<double>(distances));
					// Equal minimum distances at a first and a last index mean an edge faces the
					// centre, so the anchor is the midpoint of those two corners; otherwise it is
					// the single nearest corner.
					double index = TypeScript.ArrayExtension.indexOf<double>(distances, minDistance);
					double start = TypeScript.ArrayExtension.lastIndexOf<double>(distances, minDistance);
					var anchorX = index == start
						? TypeScript.ArrayExtension.get<IPoint>(corners, index).x
						: (TypeScript.ArrayExtension.get<IPoint>(corners, index).x + TypeScript.ArrayExtension.get<IPoint>(corners, start).x) / 2;
					var anchorY = index == start
						? TypeScript.ArrayExtension.get<IPoint>(corners, index).y
						: (TypeScript.ArrayExtension.get<IPoint>(corners, index).y + TypeScript.ArrayExtension.get<IPoint>(corners, start).y) / 2;
					// For Near the centre moves to 2·centre−anchor, which puts the nearest corner
					// on the original point. Otherwise the centre moves onto the anchor.
					if(withScale) {
						x += x - anchorX;
						y += y - anchorY;
					}
					else {
						x -= x - anchorX;
						y -= y - anchorY;
					}

					axisLabelView._setRotatedRectangle(new _RectangleShape(x, y, labelSize.width, labelSize.height,
						angle * Math.PI / 180));

					var point = new Point(x, y);
					axisLabelView._setTextAngle(angle);
					axisLabelView._setTextLocation(point);
					axisLabelView._layout(render, new Rect(x - labelSize.width / 2,
						y - labelSize.height / 2, labelSize.width, labelSize.height), context);
				}
			}
			render.restoreTransform();
		}
		protected void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context) {
			// major ticks
			this._layoutMajorTickViews();

			// minor ticks
			this._layoutMinorTickViews();
		}
		protected void _layoutMajorTickViews() {
			// Near draws the tick portion beyond the axis on the positive side; the radius offset
			// applies only on the radius axis.
			var withScale = this._position() == AxisPosition.Near;
			var startAngle = this._calStartAngle();
			var showLabels = this._orientation() == Orientation.Horizontal;
			var tickSize = this._majorTickSize();
			var tickHeightBelowAxis = this._getTickHeightBelowAxis(this._majorTicks(), this._majorTickSize());
			// The tick base is moved off the axis by a width that depends on the tick mark style
			// (see _calAxisLineWidth).
			var axisLineWidth = this._calAxisLineWidth(this._majorTicks());
			var tickAxisRadius = this._calTickAxisRadius(axisLineWidth);
			var ticks = this._scaleModel._scale._getMajorTicks();
			var radiusOffset = _getRadiusOffset();
			var radius = this._radius;
			var cx = this._cx;
			var cy = this._cy;
			foreach(var tick in ticks) {
				// On the radius axis the offset is added before mapping; angular ticks map the raw
				// value.
				var tickValue = this._scaleModel._value(tick + (showLabels ? radiusOffset : 0));
				if(!tickValue.HasValue || Functions.isNaN(tickValue)) {
					continue;
				}

				var line = this._createTickLine(showLabels, tickValue.Value, cx, cy, radius,
					startAngle, tickSize, tickHeightBelowAxis, axisLineWidth, tickAxisRadius, withScale);
				// Ticks whose mapped value falls outside the radius range are dropped by
				// _createTickLine returning null.
				if(line == null) {
					continue;
				}
				var tickView = _createTickView(tick, line);
				if(tickView == null) {
					continue;
				}
				TypeScript.ArrayExtension.push<IAxisTickView>(this._majorTickViews(), tickView);
			}
		}
		protected virtual void _layoutMinorTickViews() {
			var withScale = this._position() == AxisPosition.Near;
			// Mirrors the major-tick layout but uses the minor tick size and mark style.
			var startAngle = this._calStartAngle();
			var showLabels = this._orientation() == Orientation.Horizontal;
			var tickSize = this._minorTickSize();
			var tickHeightBelowAxis = this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize());
			var axisLineWidth = this._calAxisLineWidth(this._minorTicks());
			var tickAxisRadius = this._calTickAxisRadius(axisLineWidth);
			var majorTicks = this._scaleModel._scale._getMajorTicks();
			var minorTicks = this._scaleModel._scale._getMinorTicks();
			var radiusOffset = _getRadiusOffset();
			var radius = this._radius;
			var cx = this._cx;
			var cy = this._cy;
			foreach(var tick in minorTicks) {
				// A minor tick is skipped when an exactly equal value exists among the major
				// ticks.
				if(TypeScript.ArrayExtension.indexOf<double>(majorTicks, tick) >= 0) {
					// major and minor should not coincide
					continue;
				}
				var tickValue = this._scaleModel._value(tick + (showLabels ? radiusOffset : 0));
				if(!tickValue.HasValue || Functions.isNaN(tickValue)) {
					continue;
				}

				var line = this._createTickLine(showLabels, tickValue.Value, cx, cy, radius,
					startAngle, tickSize, tickHeightBelowAxis, axisLineWidth, tickAxisRadius, withScale);
				if(line == null) {
					continue;
				}
				var tickView = _createTickView(tick, line);
				if(tickView == null) {
					continue;
				}
				TypeScript.ArrayExtension.push<IAxisTickView>(this._minorTickViews(), tickView);
			}
		}
		//return rotated line of tick, where line.x and line.y refer to left bottom point
		private _RotatedLine _createTickLine(bool showLabels, double value, double cx, double cy, double radius, double startAngle,
			double tickSize, double tickHeightBelowAxis, double axisLineWidth, double tickAxisRadius, bool withScale) {
			// Radius axis: values below -0.01 or more than 0.01 beyond the radius are rejected, a
			// tolerance for rounding. The base is on the ray, moved sideways by the line width.
			// Angular axis: the base is at tickAxisRadius along the tick angle and the line is
			// turned by -π/2. The tick length splits into tickSize−below and below, e.g. 8 and 3
			// give 5 and 3, swapped by side.
			double x, y, angle;
			if(showLabels) {
				if(value < 0 && Math.abs(value) > 0.01) {
					return null; //invalid value, filter out
				}
				if(value - radius > 0.01) {
					return null; //invalid value
				}
				x = Math.cos(startAngle) * value + cx + Math.sin(startAngle) * axisLineWidth * (withScale ? 1 : -1);
				y = Math.sin(startAngle) * value + cy - Math.cos(startAngle) * axisLineWidth * (withScale ? 1 : -1);
				if(withScale) {
					return new _RotatedLine(x, y, tickSize - tickHeightBelowAxis, tickHeightBelowAxis, startAngle);
				} else {
					return new _RotatedLine(x, y, tickHeightBelowAxis, tickSize - tickHeightBelowAxis, startAngle);
				}
			}
			angle = value;
			x = cx + Math.cos(angle) * tickAxisRadius;
			y = cy + Math.sin(angle) * tickAxisRadius;
			if(withScale) {
				return new _RotatedLine(x, y, tickHeightBelowAxis, tickSize - tickHeightBelowAxis, angle - Math.PI / 2);
			}
			return new _RotatedLine(x, y, tickSize - tickHeightBelowAxis, tickHeightBelowAxis, angle - Math.PI / 2);
		}

		/// <summary>
		/// Example: radius 100, innerRadius 0.5, Far position, width 2 gives 50−2 = 48. Near gives
		/// 100+2, and an origin radius of 70 gives 72 for Near.
		/// </summary>
		protected double _calTickAxisRadius(double axisLineWidth) {
			double radius;
			double? originRadius;
			radius = _position() == AxisPosition.Near ? this._radius : this._innerRadius * this._radius;
			originRadius = _getOriginRadius();
			if(originRadius != null) {
				originRadius = _getOriginRadius();
				radius = originRadius.Value;
			}
			return _position() == AxisPosition.Near ? radius + axisLineWidth : radius - axisLineWidth;
		}
		/// <summary>
		/// Cross ticks straddle the line, so half the width is used; Inside ticks use 0; other
		/// marks use the full width. E.g. width 4 gives 2, 0 and 4.
		/// </summary>
		protected double _calAxisLineWidth(TickMark tickType) {
			var width = this._getAxisLineWidth();
			switch(tickType) {
				case TickMark.Cross:
					width /= 2;
					break;
				case TickMark.Inside:
					width = 0;
					break;
			}
			return width;
		}
		/// <summary>
		/// Returns the origin angle when one is set, otherwise the computed start angle.
		/// </summary>
		protected double _calStartAngle() {
			var angle = this._startAngle();
			var originAngle = this._getOriginAngle();
			if(originAngle != null) {
				originAngle = _getOriginAngle();
				angle = originAngle.Value;
			}
			return angle;
		}
		protected void _layoutGridLineViews(IRender render, IRectangle rectangle, IRenderContext context) {
			this._layoutMajorGridLineViews();
			this._layoutMinorGridLineViews();
		}
		protected virtual void _layoutMajorGridLineViews() {
			// The origin angle override is applied before the grid check, so it holds even when no
			// grid is drawn.
			var startAngle = this._startAngle();
			var originAngle = this._getOriginAngle();
			if(originAngle.HasValue) {
				originAngle = this._getOriginAngle();
				startAngle = originAngle.Value;
			}
			var withScale = this._orientation() == Orientation.Horizontal;
			if(!this._majorGrid()) {
				return;
			}

			var majorTicks = this._scaleModel._scale._getMajorTicks();
			var radiusOffset = this._getRadiusOffset();
			var radius = this._radius;
			var innerRadius = this._innerRadius;
			var cx = this._cx;
			var cy = this._cy;
			var sweep = this._sweep;

			foreach(var tick in majorTicks) {
				var tickValue = this._scaleModel._value(tick + (withScale ? radiusOffset : 0));
				if(!tickValue.HasValue || Functions.isNaN(tickValue)) {
					continue;
				}
				// Radius axis: each tick becomes a circle or arc centred on (cx, cy) from the
				// start angle over the sweep, with a NaN sweep meaning a full circle. The
				// out-of-range filter matches _createTickLine.
				if(withScale) {
					var value = tickValue.Value;
					if(value < 0 && Math.abs(value) > 0.01) {
						continue;
					}
					if(value - radius > 0.01) {
						continue;
					}
					var tickX = Math.cos(startAngle) * value + cx;
					var tickY = Math.sin(startAngle) * value + cy;
					// This distance equals |value|, e.g. a mapped value of 40 gives a circle of
					// radius 40.
					var originR = Math.sqrt(Math.pow(tickX - cx, 2) + Math.pow(tickY - cy, 2));
					var gridSweep = Functions.isNaN(sweep) ? 2 * Math.PI : sweep;
					var gridLine = new _CircleGridLineView(this, tick, true, new Point(cx, cy), originR, startAngle, gridSweep);
					TypeScript.ArrayExtension.push<IGridLineView>(this._majorGridLineViews(), gridLine);
				}
				else {
					var tickAngle = tickValue.Value;
					// Angular axis: -sin(a−π/2) equals cos a and cos(a−π/2) equals sin a, so this
					// spoke runs along the tick angle from innerRadius*radius to radius.
					var verticalX = cx - Math.sin(tickAngle - Math.PI / 2) * radius;
					var verticalY = cy + Math.cos(tickAngle - Math.PI / 2) * radius;
					var verticalX2 = cx - Math.sin(tickAngle - Math.PI / 2) * innerRadius * radius;
					var verticalY2 = cy + Math.cos(tickAngle - Math.PI / 2) * innerRadius * radius;
					var angle = tickAngle - Math.PI / 2;
					var gridLine = new _RadialGridLineView(this, tick, true, new Point(verticalX2, verticalY2), new Point(verticalX, verticalY), angle);
					TypeScript.ArrayExtension.push<IGridLineView>(this._majorGridLineViews(), gridLine);
				}
			}
		}
		protected virtual void _layoutMinorGridLineViews() {
			// Same as the major grid lines, but minor ticks equal to a major tick are skipped.
			var startAngle = this._startAngle();
			var originAngle = this._getOriginAngle();
			if(originAngle.HasValue) {
				originAngle = this._getOriginAngle();
				startAngle = originAngle.Value;
			}
			var withScale = this._orientation() == Orientation.Horizontal;
			if(!this._minorGrid()) {
				return;
			}

			var tickElements = this._scaleModel._scale._getMajorTicks();
			var minorTicks = this._scaleModel._scale._getMinorTicks();
			var tickRadius = this._getRadiusOffset();
			var radius = this._radius;
			var innerRadius = this._innerRadius;
			var cx = this._cx;
			var cy = this._cy;
			var sweep = this._sweep;

			foreach(var tick in minorTicks) {
				if(TypeScript.ArrayExtension.indexOf<double>(tickElements, tick) >= 0) {
					continue;
				}
				var tickValue = this._scaleModel._value(tick + (withScale ? tickRadius : 0));
				if(!tickValue.HasValue || Functions.isNaN(tickValue)) {
					continue;
				}
				if(withScale) {
					var value = tickValue.Value;
					if(value < 0 && Math.abs(value) > 0.01) {
						continue;
					}
					if(value - radius > 0.01) {
						continue;
					}
					var tickX1 = Math.cos(startAngle) * value + cx;
					var tickY1 = Math.sin(startAngle) * value + cy;
					var radiusC = Math.sqrt(Math.pow(tickX1 - cx, 2) + Math.pow(tickY1 - cy, 2));
					var gridSweep = Functions.isNaN(sweep) ? 2 * Math.PI : sweep;
					var gridLine = new _CircleGridLineView(this, tick, false, new Point(cx, cy), radiusC, startAngle, gridSweep);
					TypeScript.ArrayExtension.push<IGridLineView>(this._minorGridLineViews(), gridLine);
				}
				else {
					var tickAngle = tickValue.Value;
					var verticInnerX = cx - Math.sin(tickAngle - Math.PI / 2) * radius;
					var verticInnerY = cy + Math.cos(tickAngle - Math.PI / 2) * radius;
					var verticOutterX = cx - Math.sin(tickAngle - Math.PI / 2) * innerRadius * radius;
					var verticOutterY = cy + Math.cos(tickAngle - Math.PI / 2) * innerRadius * radius;
					var angle = tickAngle - Math.PI / 2;

					var gridLine = new _RadialGridLineView(this, tick, false, new Point(verticOutterX, verticOutterY), new Point(verticInnerX, verticInnerY), angle);
					TypeScript.ArrayExtension.push<IGridLineView>(this._minorGridLineViews(), gridLine);
				}
			}
		}
		protected void _layoutTitleView(IRender render, IRectangle rectangle, IRenderContext context) {
			var title = this._titleView();
			if(title != null) {
				// The title is laid out against the whole axis rectangle, not a region left over
				// by labels.
				title._layout(render, this._rectangle(), context);
			}
		}
		/// <summary>
		/// Returns the rotated rectangles of visible labels, plus the title only on the radius
		/// axis; the list is empty when the position is None.
		/// </summary>
		public override List<_RectangleShape> _getLayoutShapes(bool containTitle) {
			var rectangles = new List<_RectangleShape>();

			if(this._position() == AxisPosition.None) {
				return rectangles;
			}

			// label
			foreach(var label in this._labelViews()) {
				if(label._isVisible()) {
					TypeScript.ArrayExtension.push<_RectangleShape>(rectangles, label._getRotatedRectangle());
				}
			}

			// title
			var titleView = this._titleView();
			if(this._orientation() == Orientation.Horizontal && titleView != null) {
				TypeScript.ArrayExtension.push<_RectangleShape>(rectangles, titleView._rotatedRectangle());
			}
			return rectangles;
		}
		/// <summary>
		/// Width and height maxima are tracked separately, so the result can exceed every single
		/// label, e.g. 40×10 and 20×14 give 40×14. Null labels are skipped, and no ticks gives 0×0.
		/// </summary>
		protected ISize _calculateMaxLabelSize(IRender render) {
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, this._textStyle());
			_OptionUtility._applyTextStyleOption(render, this._labelStyle());
			ISize maxSize = new Size(0, 0);
			foreach(var tick in this._scaleModel._scale.ticks()) {
				var itemValue = this._itemValue(tick);
				var label = _AxisLabelBuilder.defaultAxisLabelBuilder().buildLabel(itemValue, this, this._getDimensions(), null);
				if(label == null) {
					continue;
				}
				var labelSize = render.measureSingleLineString(label);
				if(maxSize.width < labelSize.width) {
					maxSize.width = labelSize.width;
				}
				if(maxSize.height < labelSize.height) {
					maxSize.height = labelSize.height;
				}
			}
			render.restoreTransform();
			return maxSize;
		}
		/// <summary>
		/// Returns the foot of the perpendicular from the point to the line with this slope through
		/// (x, y), rounded to 4 decimals. A zero slope leaves the point unchanged apart from
		/// rounding.
		/// </summary>
		private IPoint _projectPoint(IPoint point, double slope, double x, double y) {
			IPoint result = new Point(0, 0);
			if(slope != 0) {
				result.x = (slope * x + point.x / slope + point.y - y) / (1 / slope + slope);
				result.y = -1 / slope * (result.x - point.x) + point.y;
			}
			else {
				result.x = point.x;
				result.y = point.y;
			}
			result.x = _Utility._toFixed(result.x, 4, false);
			result.y = _Utility._toFixed(result.y, 4, false);
			return result;
		}
		private double _getDistance(IPoint point, double x, double y) {
			// Euclidean distance rounded to 2 decimals, so near-equal corner distances compare as
			// ties in label anchoring.
			return _Utility._toFixed(Math.sqrt((point.x - x) * (point.x - x) + (point.y - y) * (point.y - y)), 2, false);
		}
		protected override void _renderContentGroup(IRender groupRender, IRenderContext context) {
			// Later items draw on top, so grid lines lie under ticks, the axis line and labels.
			this._renderGridLineViews(groupRender, context);
			this._renderTickViews(groupRender, context);
			this._renderAxisLine(groupRender, context);
			this._renderLabelViews(groupRender, context);
			this._renderTitleView(groupRender, context);
		}

		protected override void _renderAxisLine(IRender render, IRenderContext context) {
			// Nothing is drawn during the label pass, when the axis line is off, or when the
			// position is None.
			if(context._renderLabel) {
				return;
			}
			if(!this._axisLine()) {
				return;
			}
			if(this._position() == AxisPosition.None) {
				return;
			}
			var startAngle = this._startAngle();
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, this._titleStyle());
			var axisLineWidth = this._getAxisLineWidth();
			var withScale = this._position() == AxisPosition.Near;
			if(this._orientation() == Orientation.Horizontal) {
				var originAngle = this._getOriginAngle();
				if(originAngle.HasValue) {
					originAngle = this._getOriginAngle();
					startAngle = originAngle.Value;
				}
				// Radius axis: a segment from innerRadius*radius to radius along the start angle,
				// shifted sideways by half the line width so the stroke lies beside the ray.
				var x2 = this._cx + (withScale ? 1 : -1) * Math.sin(startAngle) * axisLineWidth / 2 + Math.cos(startAngle) * this._radius;
				var y2 = this._cy - (withScale ? 1 : -1) * Math.cos(startAngle) * axisLineWidth / 2 + Math.sin(startAngle) * this._radius;
				var x1 = this._cx + (withScale ? 1 : -1) * Math.sin(startAngle) * axisLineWidth / 2 + Math.cos(startAngle) * this._innerRadius * this._radius;
				var y1 = this._cy - (withScale ? 1 : -1) * Math.cos(startAngle) * axisLineWidth / 2 + Math.sin(startAngle) * this._innerRadius * this._radius;
				render.beginTransform();
				_StyleUtility._applyStyle(render, this._defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, this._lineStyle());
				render.drawLine(x1, y1, x2, y2, null, null);
				render.restoreTransform();
			}
			else {
				// Circular axis: Far draws half a line width inside the inner circle and Near
				// draws it outside the outer circle. The radius is clamped at 0, and an origin
				// radius replaces it.
				var r = this._position() == AxisPosition.Far
					? this._radius * this._innerRadius - axisLineWidth / 2
					: this._radius + axisLineWidth / 2;
				if(r < 0) {
					r = 0;
				}
				var originRadius = this._getOriginRadius();
				if(originRadius.HasValue) {
					originRadius = this._getOriginRadius();
					r = originRadius.Value + axisLineWidth / 2;
				}
				render.beginTransform();
				// The current fill is saved, set to none so the arc is not filled, and restored
				// afterwards.
				var fill = render.fill;
				_StyleUtility._applyStyle(render, this._defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, this._lineStyle());
				_StyleUtility._applyFill(render, _CssColor.NoneColor());
				// A mirrored axis draws half the sweep, starting at the start angle when forward
				// or ending there otherwise.
				if(this._isMirror()) {
					if(this._getIsForwardDirection() == true) {
						render.drawDonut(this._cx, this._cy, r, r, startAngle, this._sweep * 0.5, null, null);
					}
					else {
						render.drawDonut(this._cx, this._cy, r, r, startAngle - this._sweep * 0.5, this._sweep * 0.5, null, null);
					}
				}
				else {
					render.drawDonut(this._cx, this._cy, r, r, startAngle, this._sweep, null, null);
				}
				_StyleUtility._applyFill(render, fill);
				render.restoreTransform();
			}
			render.restoreTransform();
		}

		/// <summary>
		/// Estimates how many labels fit along the axis as floor(axisSize/(labelExtent+6)), with at
		/// least 1. It returns 10 when either size is not positive. For example, axisSize 200 and
		/// label width 34 with no angle give floor(200/40) = 5.
		/// </summary>
		public double _getAnnoNumber(bool isVert, double axisSize, ISize annoSize) {
			double annoParallelWidth, axisParallelWidth, measuredSquarLength;
			double? angle;
			if(isVert) {
				annoParallelWidth = annoSize.height;
			}
			else {
				annoParallelWidth = annoSize.width;
			}
			axisParallelWidth = axisSize;
			angle = this._getCorrectAngle();
			// For rotated labels the extent along the axis is the rotated bounding width; e.g.
			// horizontal at 90° uses the label height.
			if(angle.HasValue && angle.Value != 0) {
				var radian = (double)angle.Value * Math.PI / 180;
				var width = annoSize.width;
				var height = annoSize.height;
				if(isVert) {
					annoParallelWidth = width * Math.abs(Math.sin(radian)) + height * Math.abs(Math.cos(radian));
				}
				else {
					annoParallelWidth = width * Math.abs(Math.cos(radian)) + height * Math.abs(Math.sin(radian));
				}
			}

			if(annoParallelWidth > 0 && axisParallelWidth > 0) {
				measuredSquarLength = Math.floor(axisParallelWidth / (annoParallelWidth + 6));
				if(measuredSquarLength <= 0) {
					measuredSquarLength = 1;
				}
				return measuredSquarLength;
			}
			return 10;
		}
		/// <summary>
		/// Used as the map callback when measuring corner distances in label anchoring.
		/// </summary>
		private double _getDistanceToCenter(IPoint point) {
			return this._getDistance(point, this._cx, this._cy);
		}
	}
}
