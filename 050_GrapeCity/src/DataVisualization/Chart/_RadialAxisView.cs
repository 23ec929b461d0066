/*
 * Lays out and draws one axis of a polar chart around the centre (_cx, _cy), for a ring between
 * _innerRadius * _radius and _radius. With horizontal orientation, values run along a ray at the
 * start angle and grid lines are arcs. Otherwise, values are angles, grid lines are spokes and the
 * axis line is an arc. _measure must run first: it fills _annoSize and _axisLabelHeight, which
 * _getAxisHeight and _shape read. _layoutContent then rebuilds the label, tick, grid and title
 * views in that order, and _renderContentGroup paints them. The centre, radii and sweep are set
 * from outside before layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Math = System.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public class _RadialAxisView : _BaseAxisView<IAxisDefinition, ICoordinateSystemView>, IRadialAxisView
	{
		/// <summary>
		/// Stored start angle in radians; _startAngle() adds a 3π/2 offset to it before any drawing
		/// uses it.
		/// </summary>
		private double _startAngleRad;
		/// <summary>
		/// When set, replaces the computed start angle in label, tick, grid and horizontal
		/// axis-line layout. It is used directly as radians.
		/// </summary>
		private double? _originAngle;
		/// <summary>
		/// When set, replaces the base radius used for angular labels, ticks and the angular axis
		/// line.
		/// </summary>
		private double? _originRadius;
		/// <summary>
		/// Largest label width and height found by the last _measure. It stays null until _measure
		/// has run.
		/// </summary>
		protected ISize _annoSize;
		private double _axisLabelHeightValue;
		private double _axisSizeValue;
		private double _centerX;
		private double _centerY;
		private double _radiusValue;
		/// <summary>
		/// A fraction of _radius, not a length: the inner edge lies at _innerRadius * _radius.
		/// </summary>
		private double _innerRadiusValue;
		/// <summary>
		/// Angular span in radians, a full circle by default. Mirror mode draws only half of it.
		/// </summary>
		private double _sweepValue;
		/// <summary>
		/// Added to tick values before mapping. Only horizontal labels, ticks and grid lines use
		/// it.
		/// </summary>
		private double _radiusOffset;
		public double _axisLabelHeight
		{
			get
			{
				return _axisLabelHeightValue;
			}
			set
			{
				this._axisLabelHeightValue = value;
			}
		}

		/// <summary>
		/// Defaults to a full circle with no inner hole and a zero stored start angle.
		/// </summary>
		public _RadialAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView, definition)
		{
			_radiusOffset = 0;
			_axisLabelHeight = 0;
			_axisSize = 0;
			_startAngleRad = 0;
			_sweepValue = _Utility._PI2;
			_innerRadiusValue = 0;
		}

		public double _getStartAngleDegree()
		{
			// Example: a stored π/2 returns 90.
			return _startAngleRad * 180 / Math.PI;
		}

		public void _setStartAngleDegree(double value)
		{
			_startAngleRad = value * Math.PI / 180;
		}

		/// <summary>
		/// Example: a stored 0 gives 3π/2, where cos is 0 and sin is -1, so the ray points toward
		/// negative y. A stored π/2 gives 2π, the positive x direction.
		/// </summary>
		public double _startAngle()
		{
			return _startAngleRad + Math.PI * 3 / 2;
		}

		public double? _getOriginAngle()
		{
			return _originAngle;
		}

		public void _setOriginAngle(double? value)
		{
			_originAngle = value;
		}

		public double? _getOriginRadius()
		{
			return _originRadius;
		}

		public void _setOriginRadius(double? value)
		{
			_originRadius = value;
		}

		protected override bool _getScaleReversed()
		{
			return _definition._option.reversed;
		}

		public override IShape _shape()
		{
			// This uses the stored start angle only and ignores any origin-angle override.
			double start_angle = _startAngle();
			// Ring thickness. For example, radius 100 and inner fraction 0.25 give 75, so the
			// point below sits 100 - 37.5 = 62.5 along the ray.
			double height_outside = (1 - _innerRadius) * _radius;
			double length = _getAxisHeight();
			// The point is moved along the ray to mid-ring, then sideways by half the axis height
			// using the perpendicular (sin, -cos).
			double left = _cx + Math.Cos(start_angle) * (_radius - height_outside / 2) + Math.Sin(start_angle) * length / 2;
			double top = _cy + Math.Sin(start_angle) * (_radius - height_outside / 2) - Math.Cos(start_angle) * length / 2;
			return new _RectangleShape(left, top, height_outside, length, start_angle);
		}

		/// <summary>
		/// Total thickness of the label band beside the axis: rotated label extent plus the deeper
		/// tick plus the top label padding. It depends on _annoSize, so _measure must have run.
		/// </summary>
		protected double _getAxisHeight()
		{
			double axis_line_height;
			double label_offset = 0;
			IPaddingOption padding;

			double labelAngle = _getCorrectAngle().Value;
			// A NaN label angle becomes π, where |sin| is 0 and |cos| is 1, so the extent is just
			// the label height. A 90° label angle gives 3π/2, and the extent becomes the label
			// width.
			axis_line_height = Math.PI + (Functions.isNaN(labelAngle) ? 0 : labelAngle * Math.PI / 180);

			double generic_tick_height_major = _getTickHeightBelowAxis(_majorTicks(), _majorTickSize());
			double generic_tick_height_minor = _getTickHeightBelowAxis(_minorTicks(), _minorTickSize());
			padding = _labelStyle().padding;
			// Only the top padding counts here; _measure adds top and bottom.
			label_offset = padding != null ? padding.top.value : _definition._getDefaultLabelPadding();
			double label_height = _annoSize.width * Math.Abs(Math.Sin(axis_line_height)) + _annoSize.height * Math.Abs(Math.Cos(axis_line_height));
			return label_height + (Math.Max(generic_tick_height_major, generic_tick_height_minor) + label_offset);
		}

		public double _axisSize
		{
			get
			{
				return _axisSizeValue;
			}
			set
			{
				this._axisSizeValue = value;
			}
		}

		public double _cx
		{
			get
			{
				return _centerX;
			}
			set
			{
				this._centerX = value;
			}
		}
		public double _cy
		{
			get
			{
				return _centerY;
			}
			set
			{
				this._centerY = value;
			}
		}
		public double _innerRadius
		{
			get
			{
				return _innerRadiusValue;
			}
			set
			{
				this._innerRadiusValue = value;
			}
		}
		public double _radius
		{
			get
			{
				return _radiusValue;
			}
			set
			{
				this._radiusValue = value;
			}
		}
		public double _sweep
		{
			get
			{
				return _sweepValue;
			}
			set
			{
				this._sweepValue = value;
			}
		}

		protected override IAxisTitleView _createTitleView()
		{
			return new _RadialAxisTitleView(this);
		}

		protected override IAxisTickLabelView _createAxisTickLabelView(string label, double tick, DataValueType value)
		{
			if (_orientation() == Orientation.Horizontal)
			{
				return new _RadialAxisLabelView(this, label, tick, value);
			}
			return new _LineAxisLabelView(this, label, tick, value, null);
		}

		public double _getRadiusOffset()
		{
			return _radiusOffset;
		}

		public void _setRadiusOffset(double value)
		{
			_radiusOffset = value;
		}
		/// <summary>
		/// Hides labels that collide. Each visible label hides the labels that follow it and
		/// intersect it, and stops at the first one that does not intersect. The first and last
		/// labels are then compared, because on a circle they can meet.
		/// </summary>
		protected void _overlapAxis(IRenderContext context)
		{
			var axisLabels = _labelViews();
			var totalCount = axisLabels.Count;
			for (int k = 0; k < totalCount; k++)
			{
				var priorLabelView = axisLabels[k];
				if (priorLabelView == null || !priorLabelView._isVisible())
				{
					continue;
				}
				for (int n = k + 1; n < totalCount; n++)
				{
					var currLabelView = axisLabels[n];
					if (currLabelView == null
						|| !_ShapeUtil._whetherIntersect(priorLabelView._getRotatedRectangle(), currLabelView._getRotatedRectangle()))
					{
						// The break relies on labels being in order along the axis: once one
						// clears, later ones are taken to clear as well.
						break;
					}
					currLabelView._visible = false;
				}
			}
			// This reads the first label without the null check used in the loop above.
			if (totalCount >= 2
				&& _ShapeUtil._whetherIntersect(axisLabels[0]._getRotatedRectangle(), axisLabels[totalCount - 1]._getRotatedRectangle()))
			{
				axisLabels[totalCount - 1]._visible = false;
			}
			// Checking against shapes from other views is optional and is skipped when the context
			// does not ask for it.
			if (!context._checkOverlap)
			{
				return;
			}
			// Labels that survive are gathered here first and are only added to
			// context._axisLabels after every label has been checked. Labels of this same axis are
			// therefore not tested against each other again.
			context._tmpAxisLabels = new List<_RectangleShape>();
			for (var j = 0; j < axisLabels.Count; j++)
			{
				var labelView = axisLabels[j];
				if (labelView == null || !labelView._isVisible() || labelView._getRotatedRectangle() == null)
				{
					continue;
				}
				if (_checkOverlap(context, labelView._getRotatedRectangle(), _overlappingLabels()))
				{
					labelView._visible = false;
				}
				else
				{
					ArrayExtension.push(context._tmpAxisLabels, new _RectangleShape[] { labelView._getRotatedRectangle() });
				}
			}
			foreach (var tmp in context._tmpAxisLabels)
			{
				ArrayExtension.push(context._axisLabels, new _RectangleShape[] { tmp });
			}
			// Reset so the next axis starts with an empty temporary list.
			context._tmpAxisLabels = new List<_RectangleShape>();
		}

		/// <summary>
		/// Stroke width the axis line adds to layout. A missing, NaN or ≤ 1 width counts as 0, so
		/// width 1 adds nothing and width 3 adds 3. A disabled axis line also gives 0.
		/// </summary>
		public double _getAxisLineWidth()
		{
			if (!_definition._option.axisLine)
			{
				return 0;
			}
			double? width = _definition._option.lineStyle.strokeWidth;
			if (!width.HasValue || Functions.isNaN(width) || !(width > 1))
			{
				return 0;
			}
			return width.Value;
		}

		/// <summary>
		/// Only the height of the returned size carries the axis thickness; the width stays 0.
		/// Order: labels, axis line, ticks, title, then padding.
		/// </summary>
		public override IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			// The scale is refreshed first so the ticks that are measured match the ticks laid out
			// later.
			_scaleModel._scale._refresh();
			render.beginTransform();
			_OptionUtility._applyStyleOption(render, _style());
			_OptionUtility._applyTextStyleOption(render, _textStyle());
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, _labelStyle());
			var labelAngle = _getCorrectAngle();
			ISize viewSize = new Size(0, 0);
			var tempMaxSize = _calculateMaxLabelSize(render);
			if (_labels() == AxisPosition.None)
			{
				_axisLabelHeight = 0;
			}
			else
			{
				// Rotated label extent. For example, a 40×12 label at 30° gives 40·0.5 + 12·0.866
				// ≈ 30.4.
				double labelOffset = tempMaxSize.height;
				if (labelAngle.HasValue && labelAngle != 0 && !Functions.isNaN(labelAngle))
				{
					var labelAngleRad = labelAngle.Value * Math.PI / 180;
					double width = tempMaxSize.width,
					height = tempMaxSize.height;
					labelOffset = width * Math.Abs(Math.Sin(labelAngleRad)) + height * Math.Abs(Math.Cos(labelAngleRad));
				}
				// _axisLabelHeight follows viewSize except for the axis line width and the title,
				// which only viewSize includes.
				viewSize.height += labelOffset;
				_axisLabelHeight = labelOffset;
			}
			viewSize.height += _getAxisLineWidth();
			var tickHeight = Math.Max(_getTickHeightBelowAxis(_majorTicks(), _majorTickSize()), _getTickHeightBelowAxis(_minorTicks(), _minorTickSize()));
			viewSize.height += tickHeight;
			_axisLabelHeight += tickHeight;
			// Ends the label-style transform opened second, so the title is measured under the
			// outer style transform only.
			render.restoreTransform();
			var titleView = _titleView();
			if (titleView != null)
			{
				render.beginTransform();
				_OptionUtility._applyTextStyleOption(render, _titleStyle());
				var titleSize = titleView._measure(render, suggestedSize)._size;
				viewSize.height += titleSize.height;
				render.restoreTransform();
			}
			var padding = _labelStyle().padding;
			// Padding on both sides. Without a padding option the default padding is doubled.
			double labelPadding = padding != null ? padding.top.value + padding.bottom.value : _definition._getDefaultLabelPadding() * 2;
			// Padding is added only when labels are shown and have taken up some height.
			if (_labels() != AxisPosition.None && _axisLabelHeight != 0)
			{
				viewSize.height += labelPadding;
				_axisLabelHeight += labelPadding;
			}
			render.restoreTransform();
			// _annoSize is stored even when the position is None and a zero size is returned.
			_annoSize = tempMaxSize;
			if (_position() == AxisPosition.None)
			{
				return new _AxisViewMetricsResult(new Size(0, 0), null, null, null, null);
			}
			return new _AxisViewMetricsResult(viewSize, null, null, null, null);
		}
		/// <summary>
		/// Maximum label size measured inside its own transform, so the render state is restored
		/// afterward.
		/// </summary>
		public ISize _measureMaxLabelSize(IRender render)
		{
			render.beginTransform();
			_OptionUtility._applyStyleOption(render, _definition._option.style);
			_OptionUtility._applyTextStyleOption(render, _textStyle());
			_OptionUtility._applyTextStyleOption(render, _labelStyle());
			var size = _calculateMaxLabelSize(render);
			render.restoreTransform();
			return size;
		}

		/// <summary>
		/// The view lists are emptied first because layout only appends to them; without this, a
		/// second layout would duplicate ticks and grid lines.
		/// </summary>
		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_updateRectangle(rectangle);
			var titleView = _titleView();
			if (titleView != null)
			{
				titleView._visible = true;
			}

			ArrayExtension.setLength(_majorGridLineViews(), 0);
			ArrayExtension.setLength(_minorGridLineViews(), 0);
			ArrayExtension.setLength(_majorTickViews(), 0);
			ArrayExtension.setLength(_minorTickViews(), 0);

			_scaleModel._scale._refresh();
			// Labels are placed before the overlap pass below, which needs their rotated
			// rectangles.
			_layoutLabelViews(render, rectangle, context);
			_layoutTickViews(render, rectangle, context);
			_layoutGridLineViews(render, rectangle, context);
			_layoutTitleView(render, rectangle, context);

			if (_overlappingLabels() != OverlappingLabels.Show)
			{
				_overlapAxis(context);
			}
		}
		/// <summary>
		/// Places every major tick label. With horizontal orientation, a label sits beside the
		/// value ray. Otherwise, it sits just outside the outer ring (Near) or just inside the
		/// inner ring (Far) at its tick angle.
		/// </summary>
		protected void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, _textStyle());
			_OptionUtility._applyTextStyleOption(render, _labelStyle());

			var majorTickLabelViews = _majorTickLabelViews();

			//角度
			var start_angle = _startAngle();
			var custom_start_angle = _getOriginAngle();
			if (custom_start_angle != null)
			{
				custom_start_angle = _getOriginAngle();
				start_angle = (double)custom_start_angle.Value;
			}

			double labelAngle = _getCorrectAngle().Value;
			var is_near = (_position() == AxisPosition.Near);

			//间距
			double generic_tick_height_major = _getTickHeightBelowAxis(_majorTicks(), _majorTickSize());
			double generic_tick_height_minor = _getTickHeightBelowAxis(_minorTicks(), _minorTickSize());
			double generic_tick_height = Math.Max(generic_tick_height_major, generic_tick_height_minor);
			IPaddingOption padding = _labelStyle().padding;
			double line_width = _getAxisLineWidth();

			bool is_horizontal = _orientation() == Orientation.Horizontal;
			// Near puts the labels at the outer radius, and other positions put them at the inner
			// edge.
			double custom_radius = !is_near ? _innerRadius * _radius : _radius;
			var custom_radius1 = _getOriginRadius();
			if (custom_radius1 != null)
			{
				custom_radius1 = _getOriginRadius();
				custom_radius = (double)custom_radius1.Value;
			}
			// The axis line width moves the base outward for Near and inward otherwise. The result
			// is clamped at 0 so a thick line on a small inner ring cannot give a negative radius.
			double axis_radius = !is_near ? custom_radius - line_width : custom_radius + line_width;
			if (axis_radius < 0)
			{
				axis_radius = 0;
			}

			foreach (var view in majorTickLabelViews)
			{
				var size = view._measure(render, null)._size;

				// Hidden labels still go through layout with zero size, so their views exist but
				// take no space.
				if (_labels() == AxisPosition.None)
				{
					size.width = 0;
					size.height = 0;
				}
				if (is_horizontal)
				{
					// The radius offset applies only on this orientation. A value that maps to
					// nothing hides the label.
					double? value = _scaleModel._value(view.tick + _getRadiusOffset());
					if (!value.HasValue || Functions.isNaN(value))
					{
						view._visible = false;
						continue;
					}
					var axisX = Math.Cos(start_angle) * value.Value + _cx;
					var axisY = Math.Sin(start_angle) * value.Value + _cy;
					double labelPadding = padding == null ? _definition._getDefaultLabelPadding() : padding.top.value;
					double rotation = Math.PI + (Functions.isNaN(labelAngle) ? 0 : _Util.degree2Rad(labelAngle));
					double halfLabelHeight = size.width / 2 * Math.Abs(Math.Sin(rotation)) + size.height / 2 * Math.Abs(Math.Cos(rotation));
					// Perpendicular distance from the ray to the label centre. For example, tick
					// 5, padding 3, half height 6 and line width 2 give 16.
					double distance = generic_tick_height + labelPadding + halfLabelHeight + line_width;

					// The sign picks the side of the ray: positive for Near, negative otherwise.
					var x = axisX + Math.Sin(start_angle) * distance * (is_near ? 1 : -1);
					var y = axisY - Math.Cos(start_angle) * distance * (is_near ? 1 : -1);

					// With no label angle, text runs at the ray angle minus 90°. A start angle of
					// 270° therefore gives 180°.
					var textAngle = _Util.rad2Degree(start_angle) + (Functions.isNaN(labelAngle) ? -90 : labelAngle);
					view._setRotatedRectangle(new _RectangleShape(x, y, size.width, size.height, _Util.degree2Rad(textAngle)));
					view._setTextAngle(textAngle);
					view._setTextLocation(new Point(x, y));
					view._layout(render, new Rect(x - size.width / 2, y - size.height / 2, size.width, size.height),
						context);
				}
				else
				{
					double? ang = _scaleModel._value(view.tick);
					if (!ang.HasValue || Functions.isNaN(ang))
					{
						view._visible = false;
						continue;
					}

					double labelPadding = padding == null ? _definition._getDefaultLabelPadding() : padding.bottom.value;
					// Anchor point on the tick's spoke, moved outward by the tick depth and bottom
					// padding for Near and inward for other positions.
					var x = _cx + Math.Cos(ang.Value) * (axis_radius + generic_tick_height + labelPadding);
					var y = _cy + Math.Sin(ang.Value) * (axis_radius + generic_tick_height + labelPadding);
					if (!is_near)
					{
						x = _cx + Math.Cos(ang.Value) * (axis_radius - generic_tick_height - labelPadding);
						y = _cy + Math.Sin(ang.Value) * (axis_radius - generic_tick_height - labelPadding);
					}

					var labelShape = new _RectangleShape(x, y, size.width, size.height, labelAngle * Math.PI / 180);
					// Corners are projected onto the spoke through the centre. The corner whose
					// projection lies closest to the centre is the one facing the ring.
					var corners = new List<IPoint>() { labelShape.leftTop, labelShape.rightTop, labelShape.rightBottom, labelShape.leftBottom };
					List<double> distances = ArrayExtension.map<double, IPoint>(
						ArrayExtension.map<IPoint, IPoint>(corners, corner => _projectPoint(corner, _Utility._toFixed(Math.Tan(ang.Value % _Utility._PI2), 2, false), _cx, _cy)),
						corner => ViewDistance(corner));
					var minDistance = distances.Min();
					var firstIndex = ArrayExtension.indexOf(distances, minDistance);
					var lastIndex = ArrayExtension.lastIndexOf(distances, minDistance);
					// If two corners tie (common after the two-decimal rounding), the midpoint
					// between them is used.
					var nearestX = firstIndex == lastIndex ? ArrayExtension.@get(corners, firstIndex).x : (ArrayExtension.@get(corners, firstIndex).x + ArrayExtension.@get(corners, lastIndex).x) / 2;
					var nearestY = firstIndex == lastIndex ? ArrayExtension.@get(corners, firstIndex).y : (ArrayExtension.@get(corners, firstIndex).y + ArrayExtension.@get(corners, lastIndex).y) / 2;
					if (is_near)
					{
						// Near: the centre moves by the anchor-to-corner offset, so the nearest
						// corner ends up on the original anchor point and the label sits fully
						// outside the ring.
						x += x - nearestX;
						y += y - nearestY;
					}
					else
					{
						// Other positions: the label centre is moved onto where the nearest corner
						// was.
						x -= x - nearestX;
						y -= y - nearestY;
					}

					view._setRotatedRectangle(new _RectangleShape(x, y, size.width, size.height, labelAngle * Math.PI / 180));
					view._setTextAngle(labelAngle);
					view._setTextLocation(new Point(x, y));
					view._layout(render, new Rect(x - size.width / 2, y - size.height / 2, size.width, size.height), context);
				}
			}
			render.restoreTransform();
		}
		protected void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_layoutMajorTickViews();
			_layoutMinorTickViews();
		}
		/// <summary>
		/// Builds one tick line per major tick. Ticks that map to null or NaN, or that fall outside
		/// the ray, are skipped.
		/// </summary>
		protected void _layoutMajorTickViews()
		{
			var is_near = (_position() == AxisPosition.Near);
			var start_angle = _calStartAngle();
			bool is_horizontal = _orientation() == Orientation.Horizontal;
			var length = _majorTickSize();
			var length_below_axis = _getTickHeightBelowAxis(_majorTicks(), _majorTickSize());
			var lineOfAxis = _calAxisLineWidth(_majorTicks());
			var radius = _calTickAxisRadius(lineOfAxis);
			var ticks = _scaleModel._scale._getMajorTicks();
			var radius_offset = _getRadiusOffset();
			// On the horizontal orientation, tick values greater than the outer radius are
			// rejected against this bound.
			double underRadius = _radius;
			var lineX = _cx;
			var lineY = _cy;

			foreach (var tick in ticks)
			{
				var tx = _scaleModel._value(tick + (is_horizontal ? radius_offset : 0));
				if (tx == null)
				{
					continue;
				}
				if (Functions.isNaN(tx))
				{
					continue;
				}

				var line = _getLine(is_horizontal, tx.Value, lineX, lineY, underRadius, start_angle, length, length_below_axis, lineOfAxis, radius, is_near);
				if (line == null)
					continue;

				var axisTick = _createTickView(tick, line);
				if (axisTick != null)
				{
					ArrayExtension.push(_majorTickViews(), new IAxisTickView[] { axisTick });
				}
			}
		}
		/// <summary>
		/// Same as the major pass, but for minor ticks. Any minor tick that equals a major tick is
		/// skipped so that position is not drawn twice.
		/// </summary>
		protected virtual void _layoutMinorTickViews()
		{
			double? tx;
			bool is_near = _position() == AxisPosition.Near;

			var start_angle = _calStartAngle();
			bool is_horizontal = _orientation() == Orientation.Horizontal;
			_RotatedLine line;
			double length = _minorTickSize();
			double length_below_axis = _getTickHeightBelowAxis(_minorTicks(), _minorTickSize());

			double lineOfAxis = _calAxisLineWidth(_minorTicks());
			double radius = _calTickAxisRadius(lineOfAxis);
			var majorTicks = _scaleModel._scale._getMajorTicks();
			var minorTicks = _scaleModel._scale._getMinorTicks();
			var radius_offset = _getRadiusOffset();
			double underRadius = _radius;
			var lineX = _cx;
			var lineY = _cy;
			foreach (var tick in minorTicks)
			{
				if (ArrayExtension.indexOf(majorTicks, tick) >= 0)
				{
					continue;
				}
				tx = _scaleModel._value(tick + (is_horizontal ? radius_offset : 0));
				if (tx == null)
				{
					continue;
				}
				if (Functions.isNaN(tx))
				{
					continue;
				}

				line = _getLine(is_horizontal, tx.Value, lineX, lineY, underRadius, start_angle, length, length_below_axis, lineOfAxis, radius, is_near);

				if (line == null)
					continue;
				IAxisTickView td = _createTickView(tick, line);
				if (td == null)
					continue;

				ArrayExtension.push(_minorTickViews(), new IAxisTickView[] { td });
			}
		}
		/// <summary>
		/// Returns null for a horizontal value below -0.01 or more than 0.01 beyond the radius. The
		/// 0.01 margin lets values at the ends that are slightly off through rounding still get a
		/// tick.
		/// </summary>
		private _RotatedLine _getLine(bool is_horizontal, double value, double x, double y, double radius, double start_angle, double length, double length_below_axis, double line_width, double axis_radius, bool is_near)
		{
			if (is_horizontal)
			{
				if (value < 0 && Math.Abs(value) > 0.01)
				{
					return null;
				}
				if (value - radius > 0.01)
				{
					return null;
				}
				// The start point is moved sideways from the ray by the line width, on the Near or
				// Far side.
				var start_x = Math.Cos(start_angle) * value + x + Math.Sin(start_angle) * line_width * (is_near ? 1 : -1);
				var start_y = Math.Sin(start_angle) * value + y - Math.Cos(start_angle) * line_width * (is_near ? 1 : -1);
				if (is_near)
				{
					// The two lengths passed are the part of the tick on each side of the start
					// point. Near and Far swap which side gets the part below the axis.
					return new _RotatedLine(start_x, start_y, length - length_below_axis, length_below_axis, start_angle);
				}
				return new _RotatedLine(start_x, start_y, length_below_axis, length - length_below_axis, start_angle);
			}

			var ang = value;
			var tick_x = x + Math.Cos(ang) * axis_radius;
			var tick_y = y + Math.Sin(ang) * axis_radius;
			if (is_near)
			{
				// The angle is ang - π/2, the same convention the grid-line layout uses.
				return new _RotatedLine(tick_x, tick_y, length_below_axis, length - length_below_axis, ang - Math.PI / 2);
			}
			return new _RotatedLine(tick_x, tick_y, length - length_below_axis, length_below_axis, ang - Math.PI / 2);
		}

		/// <summary>
		/// Radius at which angular ticks start. Near uses _radius + width. Other positions use
		/// _innerRadius * _radius - width. For example, radius 100, inner 0.3 and width 2 give 28.
		/// An origin radius replaces the base before the width is applied.
		/// </summary>
		protected double _calTickAxisRadius(double axisLineWidth)
		{
			var is_near = _position() == (AxisPosition.Near);
			var custom_radius = !is_near ? _innerRadius * _radius : _radius;
			var custom_radius1 = _getOriginRadius();
			if (custom_radius1 != null)
			{
				custom_radius1 = _getOriginRadius();
				custom_radius = (double)custom_radius1.Value;
			}

			if (is_near)
			{
				return custom_radius + axisLineWidth;
			}
			return custom_radius - axisLineWidth;
		}

		/// <summary>
		/// Share of the axis line width that ticks are moved past. Cross halves it (for example, 4
		/// becomes 2), Inside uses none, and other tick types use all of it.
		/// </summary>
		protected double _calAxisLineWidth(TickMark tickType)
		{
			var line_width = _getAxisLineWidth();
			if (tickType == TickMark.Cross)
			{
				line_width /= 2;
			}
			else if (tickType == TickMark.Inside)
			{
				line_width = 0;
			}
			return line_width;
		}

		/// <summary>
		/// Effective start angle: the origin angle if set, otherwise the stored angle plus 3π/2.
		/// </summary>
		protected double _calStartAngle()
		{
			var start_angle = _startAngle();
			var custom_start_angle = _getOriginAngle();
			if (custom_start_angle != null)
			{
				custom_start_angle = _getOriginAngle();
				start_angle = (double)custom_start_angle.Value;
			}

			return start_angle;
		}

		protected void _layoutGridLineViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_layoutMajorGridLineViews();
			_layoutMinorGridLineViews();
		}
		/// <summary>
		/// Horizontal: each major tick becomes an arc around the centre, with a radius equal to the
		/// mapped value and spanning the sweep from the start angle. Otherwise: each tick becomes a
		/// spoke from the inner edge to the outer radius.
		/// </summary>
		protected virtual void _layoutMajorGridLineViews()
		{
			var startAngle = _startAngle();
			var originAngle = _getOriginAngle();
			if (originAngle != null)
			{
				originAngle = _getOriginAngle();
				startAngle = (double)originAngle.Value;
			}
			var is_horizontal = _orientation() == Orientation.Horizontal;
			if (!_majorGrid())
			{
				return;
			}

			var ticks = _scaleModel._scale._getMajorTicks();
			var radiusOffset = _getRadiusOffset();
			var outerRadius = _radius;
			var innerRadius = _innerRadius;
			double cx = _cx;
			double cy = _cy;
			var sweep = _sweep;

			foreach (var tick in ticks)
			{
				double? ang = _scaleModel._value(tick + (is_horizontal ? radiusOffset : 0));
				if (!ang.HasValue)
				{
					continue;
				}
				if (Functions.isNaN(ang))
				{
					continue;
				}
				if (is_horizontal)
				{
					var value = ang.Value;
					if (value < 0 && Math.Abs(value) > 0.01)
					{
						continue;
					}
					if (value - outerRadius > 0.01)
					{
						continue;
					}
					var lineEndX = Math.Cos(startAngle) * value + cx;
					double lineEndY = Math.Sin(startAngle) * value + cy;
					// This distance equals |value|, since the end point lies that far along a unit
					// direction from the centre.
					var length = Math.Sqrt(Math.Pow(lineEndX - cx, 2) + Math.Pow(lineEndY - cy, 2));

					// A NaN sweep falls back to a full circle.
					var gridSweep = Functions.isNaN(sweep) ? 2 * Math.PI : sweep;
					var circleGridLine = new _CircleGridLineView(this, tick, true, new Point(cx, cy), length, startAngle,
						gridSweep);
					ArrayExtension.push(_majorGridLineViews(), new IGridLineView[] { circleGridLine });
				}
				else
				{
					var gridAngleRad = ang.Value;
					// Using -sin(a - π/2) and cos(a - π/2) equals cos a and sin a, so this is the
					// point at angle a on the outer circle.
					var x = cx - Math.Sin(gridAngleRad - Math.PI / 2) * outerRadius;
					var y = cy + Math.Cos(gridAngleRad - Math.PI / 2) * outerRadius;
					var innerX = cx - Math.Sin(gridAngleRad - Math.PI / 2) * innerRadius * outerRadius;
					var innerY = cy + Math.Cos(gridAngleRad - Math.PI / 2) * innerRadius * outerRadius;
					var gridLineAngle = gridAngleRad - Math.PI / 2;
					var gridLine = new _RadialGridLineView(this, tick, true, new Point(innerX, innerY), new Point(x, y), gridLineAngle);
					ArrayExtension.push(_majorGridLineViews(), new IGridLineView[] { gridLine });
				}
			}
		}
		/// <summary>
		/// Minor grid counterpart. Minor ticks that equal a major tick are skipped so the grid line
		/// is not drawn twice.
		/// </summary>
		protected virtual void _layoutMinorGridLineViews()
		{
			var startAngle = _startAngle();
			var originAngle = _getOriginAngle();
			if (originAngle != null)
			{
				originAngle = _getOriginAngle();
				startAngle = (double)originAngle.Value;
			}
			var is_horizontal = _orientation() == Orientation.Horizontal;
			if (!_minorGrid())
			{
				return;
			}

			var ticks = _scaleModel._scale._getMajorTicks();
			var minorTicks = _scaleModel._scale._getMinorTicks();
			var radiusOffset = _getRadiusOffset();
			var outerRadius = _radius;
			var innerRadius = _innerRadius;
			var cx = _cx;
			var cy = _cy;
			var sweep = _sweep;

			foreach (var tick in minorTicks)
			{
				if (ArrayExtension.indexOf(ticks, tick) >= 0)
				{
					continue;
				}
				var tx = _scaleModel._value(tick + (is_horizontal ? radiusOffset : 0));
				if (!tx.HasValue)
				{
					continue;
				}
				if (Functions.isNaN(tx))
				{
					continue;
				}
				if (is_horizontal)
				{
					double ty = tx.Value;
					if (ty < 0 && Math.Abs(ty) > 0.01)
					{
						continue;
					}
					if (ty - outerRadius > 0.01)
					{
						continue;
					}

					var lineEndX = Math.Cos(startAngle) * ty + cx;
					var lineEndY = Math.Sin(startAngle) * ty + cy;
					var length = Math.Sqrt(Math.Pow(lineEndX - cx, 2) + Math.Pow(lineEndY - cy, 2));

					var gridSweep = Functions.isNaN(sweep) ? 2 * Math.PI : sweep;
					var circleGridLine = new _CircleGridLineView(this, tick, false, new Point(cx, cy), length, startAngle, gridSweep);
					ArrayExtension.push(_minorGridLineViews(), new IGridLineView[] { circleGridLine });
				}
				else
				{
					var gridAngleRad = tx.Value;
					var x = cx - Math.Sin(gridAngleRad - Math.PI / 2) * outerRadius;
					var y = cy + Math.Cos(gridAngleRad - Math.PI / 2) * outerRadius;
					var innerX = cx - Math.Sin(gridAngleRad - Math.PI / 2) * innerRadius * outerRadius;
					var innerY = cy + Math.Cos(gridAngleRad - Math.PI / 2) * innerRadius * outerRadius;
					var gridLineAngle = gridAngleRad - Math.PI / 2;
					var gridLine = new _RadialGridLineView(this, tick, false, new Point(innerX, innerY), new Point(x, y), gridLineAngle);
					ArrayExtension.push(_minorGridLineViews(), new IGridLineView[] { gridLine });
				}
			}
		}

		/// <summary>
		/// The title is laid out in the axis's own rectangle, not the one passed in.
		/// </summary>
		protected void _layoutTitleView(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var titleView = _titleView();
			if (titleView == null)
				return;
			titleView._layout(render, _rectangle(), context);
		}

		/// <summary>
		/// Rectangles of the visible labels, plus the title on the horizontal orientation only. The
		/// list is empty when the position is None.
		/// </summary>
		public override List<_RectangleShape> _getLayoutShapes(bool containTitle = false)
		{
			var shapes = new List<_RectangleShape>();
			if (_position() == AxisPosition.None)
			{
				return shapes;
			}
			foreach (var labelView in _labelViews())
			{
				if (labelView._isVisible() == false)
					continue;
				ArrayExtension.push(shapes, new _RectangleShape[] { labelView._getRotatedRectangle() });
			}
			var titleView = _titleView();
			if (_orientation() != Orientation.Horizontal)
			{
				return shapes;
			}
			if (titleView != null)
				ArrayExtension.push(shapes, new _RectangleShape[] { titleView._rotatedRectangle() });
			return shapes;
		}
		/// <summary>
		/// Widest and tallest label text over all ticks, taken separately, so the result can pair
		/// one label's width with another's height. It is 0×0 when there are no labels.
		/// </summary>
		protected ISize _calculateMaxLabelSize(IRender render)
		{
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, _textStyle());
			_OptionUtility._applyTextStyleOption(render, _labelStyle());

			ISize maxSize = new Size(0, 0);

			foreach (var tick in _scaleModel._scale.ticks())
			{
				var val = _itemValue(tick);
				var label = _AxisLabelBuilder.defaultAxisLabelBuilder().buildLabel(val,
					this, _getDimensions(), null);
				if (label == null)
				{
					continue;
				}
				var size = render.measureSingleLineString(label);
				if (maxSize.width < size.width)
				{
					maxSize.width = size.width;
				}
				if (maxSize.height < size.height)
				{
					maxSize.height = size.height;
				}
			}
			render.restoreTransform();
			return maxSize;
		}

		/// <summary>
		/// Foot of the perpendicular from the point to the line through (x, y) with slope k. It
		/// comes from solving y = k(X - x) + y and y = -(X - px)/k + py together. With k = 0 the
		/// point is returned unchanged. Results are rounded to 4 decimals.
		/// </summary>
		private IPoint _projectPoint(IPoint point, double k, double x, double y)
		{
			IPoint result = new Point(0, 0);
			if (k != 0)
			{
				result.x = (k * x + point.x / k + point.y - y) / (1 / k + k);
				result.y = -1 / k * (result.x - point.x) + point.y;
			}
			else
			{
				result.x = point.x;
				result.y = point.y;
			}
			result.x = _Utility._toFixed(result.x, 4, false);
			result.y = _Utility._toFixed(result.y, 4, false);
			return result;
		}

		/// <summary>
		/// Euclidean distance rounded to 2 decimals, so corners that are almost equally near count
		/// as ties.
		/// </summary>
		private double ViewDistance(IPoint point, double x, double y)
		{
			return _Utility._toFixed(Math.Sqrt((point.x - x) * (point.x - x) + (point.y - y) * (point.y - y)), 2, false);
		}

		/// <summary>
		/// Grid lines are drawn first so they lie under the ticks, axis line and labels. The title
		/// is drawn last.
		/// </summary>
		protected override void _renderContentGroup(IRender groupRender, IRenderContext context)
		{
			_renderGridLineViews(groupRender, context);
			_renderTickViews(groupRender, context);
			_renderAxisLine(groupRender, context);
			_renderLabelViews(groupRender, context);
			_renderTitleView(groupRender, context);
		}
		protected override void _renderAxisLine(IRender render, IRenderContext context)
		{
			// The axis line is not drawn during a label-only render pass.
			if (context._renderLabel)
			{
				return;
			}
			if (!_axisLine())
			{
				return;
			}
			if (_position() == AxisPosition.None)
			{
				return;
			}

			// Only the horizontal branch below uses the origin angle; the arc branch starts from
			// this stored angle.
			var start_angle = _startAngle();
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, _titleStyle());

			var width = _getAxisLineWidth();
			var is_near = _position() == AxisPosition.Near;
			if (_orientation() == Orientation.Horizontal)
			{
				var originAngle = _getOriginAngle();
				if (originAngle != null)
				{
					originAngle = _getOriginAngle();
					start_angle = (double)originAngle.Value;
				}
				// The line runs from the inner edge to the outer radius along the start angle. It
				// is moved sideways by half the stroke width so it lines up with the offset ticks.
				var x = _cx + (is_near ? 1 : -1) * Math.Sin(start_angle) * width / 2 + Math.Cos(start_angle) * _radius;
				var y = _cy - (is_near ? 1 : -1) * Math.Cos(start_angle) * width / 2 + Math.Sin(start_angle) * _radius;
				var under_distance_x = _cx + (is_near ? 1 : -1) * Math.Sin(start_angle) * width / 2 + Math.Cos(start_angle) * _innerRadius * _radius;
				var under_distance_y = _cy - (is_near ? 1 : -1) * Math.Cos(start_angle) * width / 2 + Math.Sin(start_angle) * _innerRadius * _radius;
				render.beginTransform();
				_StyleUtility._applyStyle(render, _defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, _lineStyle());
				render.drawLine(under_distance_x, under_distance_y, x, y, null, null);
				render.restoreTransform();
			}
			else
			{
				double axis_length;
				if (_position() == AxisPosition.Far)
				{
					// Far draws the arc half a stroke inside the inner edge. Other positions draw
					// it half a stroke outside the outer radius. A negative result is clamped to
					// 0.
					axis_length = _radius * _innerRadius - width / 2;
				}
				else
				{
					axis_length = _radius + width / 2;
				}
				if (axis_length < 0)
				{
					axis_length = 0;
				}
				var originRadius = _getOriginRadius();
				if (originRadius != null)
				{
					originRadius = _getOriginRadius();
					// An origin radius replaces the computed radius. This value is not clamped.
					axis_length = (double)originRadius.Value + width / 2;
				}

				render.beginTransform();
				// The fill is saved and set to none so the donut, whose two radii are equal, draws
				// only as a stroked arc. The old fill is restored afterward.
				var old_fill = render.fill;
				_StyleUtility._applyStyle(render, _defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, _lineStyle());
				_StyleUtility._applyFill(render, _CssColor._none());
				// In mirror mode only half the sweep is drawn. Forward direction runs it from the
				// start angle, and the other direction ends it at the start angle.
				if (_isMirror())
				{
					if (_getIsForwardDirection() == true)
					{
						render.drawDonut(_cx, _cy, axis_length, axis_length, start_angle, _sweep * 0.5, null, null);
					}
					else
					{
						render.drawDonut(_cx, _cy, axis_length, axis_length, start_angle - _sweep * 0.5, _sweep * 0.5, null, null);
					}
				}
				else
				{
					render.drawDonut(_cx, _cy, axis_length, axis_length, start_angle, _sweep, null, null);
				}
				_StyleUtility._applyFill(render, old_fill);
				render.restoreTransform();
			}
			render.restoreTransform();
		}

		/// <summary>
		/// Estimates how many labels fit along a length: floor(axisSize / (label extent + 6)). For
		/// example, 300 and 24 give 10. A label extent or length that is zero, negative or NaN
		/// returns 10. A result of 0 is raised to 1.
		/// </summary>
		public double _getAnnoNumber(bool isVert, double axisSize, ISize annoSize)
		{
			double maxLabelHeight = isVert ? annoSize.height : annoSize.width;
			var labelAngle = _getCorrectAngle();
			if (labelAngle.HasValue && labelAngle != 0)
			{
				var labelAngleRad = (double)labelAngle.Value * Math.PI / 180;
				double width = annoSize.width,
				height = annoSize.height;

				// Rotated extent along the measured direction: height-like terms for vertical,
				// width-like terms otherwise.
				maxLabelHeight = isVert ? width * Math.Abs(Math.Sin(labelAngleRad)) + height * Math.Abs(Math.Cos(labelAngleRad)) : width * Math.Abs(Math.Cos(labelAngleRad)) + height * Math.Abs(Math.Sin(labelAngleRad));
			}

			if (!(maxLabelHeight > 0))
			{
				return 10;
			}
			if (!(axisSize > 0))
			{
				return 10;
			}
			double freq = Math.Floor(axisSize / (maxLabelHeight + 6));
			if (freq <= 0)
			{
				freq = 1;
			}
			return freq;
		}
		/// <summary>
		/// Distance of a point from the axis centre.
		/// </summary>
		private double ViewDistance(IPoint point)
		{
			return this.ViewDistance(point, this._cx, this._cy);
		}
	}
}
