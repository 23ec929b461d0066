/*
 * Lays out and draws an axis of a polar chart whose rings are polygons with corners at tick
 * positions, not circular arcs. A horizontal axis runs along the start angle, so its scale values
 * are distances from the center. Any other axis runs around the center, so its values are angles
 * in radians. __angles turns a scale model's ticks into corner angles. For the rings of a
 * horizontal axis those angles come from the partner axis given to _setOtherAxisView, which is
 * read during gridline layout and so has to be set first. Minor ticks and gridlines are placed on
 * the straight edges between major ticks with _intersect, so they sit on the polygon rather than
 * on the circle.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonalAxisView : _RadialAxisView, IPolygonalAxisView
	{
		/// <summary>
		/// The partner axis whose tick angles give the corners of this axis's polygonal rings; it
		/// stays null until _setOtherAxisView is called.
		/// </summary>
		private IAxisView _otherAxisView;

		public _PolygonalAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition)
			: base(coordinateSystemView, definition)
		{
		}

		public void _setOtherAxisView(IAxisView otherAxisView)
		{
			_otherAxisView = otherAxisView;
		}

		/// <summary>
		/// Used by horizontal-axis rings: each ring is a polygon whose corners sit at the other
		/// axis's tick angles.
		/// </summary>
		protected List<double> _getGridlineAngles()
		{
			return __angles(_otherAxisView);
		}

		/// <summary>
		/// Builds the outline the axis occupies: a rotated rectangle for a horizontal axis,
		/// otherwise a polygonal band just outside or just inside the plot.
		/// </summary>
		public override IShape _shape()
		{
			if (_orientation() == Orientation.Horizontal)
			{
				// Example: _radius 100 and _innerRadius 0.2 give width 80, and the anchor lies 100
				// - 40 = 60 from the center, midway between 20 and 100, shifted sideways by half
				// the text height.
				double startAngle = _startAngle();
				double width = (1 - _innerRadius) * _radius;
				double textHeight = _getAxisHeight();
				double startX = _cx + Math.cos(startAngle) * (_radius - width / 2) + Math.sin(startAngle) * textHeight / 2;
				double startY = _cy + Math.sin(startAngle) * (_radius - width / 2) - Math.cos(startAngle) * textHeight / 2;

				return new _RectangleShape(startX, startY, width, textHeight, startAngle);
			}

			// The band is as thick as the larger annotation dimension when labels are shown, and
			// otherwise 1.
			double shrink = 1;
			AxisPosition? labelPosition = _labels();
			if (labelPosition != AxisPosition.None)
			{
				shrink = Math.Max(_annoSize.width, _annoSize.height);
			}

			// Near puts the band just outside the outer radius. Far ends it at the hole edge,
			// _innerRadius * _radius, clamped at the center: _innerRadius 0.1, radius 100 and
			// shrink 30 give outer 10 and inner -20, clamped to 0.
			double innerRadius = _radius;
			double outerRadius = _radius + shrink;
			if (_position() == AxisPosition.Far)
			{
				outerRadius = _innerRadius * _radius;
				innerRadius = outerRadius - shrink;
				if (innerRadius < 0)
				{
					innerRadius = 0;
				}
			}

			List<IPoint> points = new List<IPoint>();
			List<double> angles = __angles(this);
			// Two or fewer angles cannot form a band, so an empty polygon is returned.
			if (angles.Count <= 2)
			{
				return new _PolygonShape(points);
			}

			// Outer corners go in tick order and inner corners in reverse, so the point list
			// traces one ring without crossing itself.
			for (int i = 0; i < angles.Count; i++)
			{
				double angle = angles[i];
				double x = Math.cos(angle) * outerRadius + _cx,
					y = Math.sin(angle) * outerRadius + _cy;

				points.Add(new Point(x, y));
			}

			for (int i = angles.Count - 1; i >= 0; i--)
			{
				double angle = angles[i];
				double x = Math.cos(angle) * innerRadius + _cx,
					y = Math.sin(angle) * innerRadius + _cy;

				points.Add(new Point(x, y));
			}

			return new _PolygonShape(points);
		}

		/// <summary>
		/// Returns the screen angles of the given axis's ticks, padded with the scale minimum and
		/// maximum when they differ from the first and last tick. Example: minimum 0, ticks 10 and
		/// 20 and maximum 25 give the positions of 0, 10, 20 and 25. With minimum 10 the first
		/// position is not repeated. No ticks give an empty list.
		/// </summary>
		public List<double> __angles(IAxisView axisView)
		{
			List<double> majorIndices = axisView._scaleModel._ticks();
			if (majorIndices.Count <= 0)
			{
				return new List<double>();
			}

			List<double> angles = new List<double>();
			double? minimum = axisView._scaleModel._minimum;
			double firstTick = majorIndices[0];
			if (!(minimum == firstTick))
			{
				angles.Add(axisView._scaleModel._value(axisView._scaleModel._minimum).Value);
			}

			for (int i = 0; i < majorIndices.Count; i++)
			{
				double? angle = axisView._scaleModel._value(majorIndices[i]);
				// Ticks that map to no value or to NaN are dropped, so the result can be shorter
				// than the tick list plus padding.
				if (!Functions.isNaN(angle) && angle.HasValue)
				{
					angles.Add(angle.Value);
				}
			}

			double? maximum = axisView._scaleModel._maximum;
			double lastTick = majorIndices[majorIndices.Count - 1];
			if (!(maximum == lastTick))
			{
				angles.Add(axisView._scaleModel._value(axisView._scaleModel._maximum).Value);
			}

			return angles;
		}

		/// <summary>
		/// Intersects the infinite line through a and b with the line through c and d, and returns
		/// null when the lines are parallel (zero denominator).
		/// </summary>
		private IPoint _intersect(IPoint a, IPoint b, IPoint c, IPoint d)
		{
			double denom = (b.y - a.y) * (d.x - c.x) - (a.x - b.x) * (c.y - d.y);
			if (denom == 0)
			{
				return null;
			}

			double x = ((b.x - a.x) * (d.x - c.x) * (c.y - a.y) + (b.y - a.y) * (d.x - c.x) * a.x -
				(d.y - c.y) * (b.x - a.x) * c.x) / denom;

			double y = -((b.y - a.y) * (d.y - c.y) * (c.x - a.x) + (b.x - a.x) * (d.y - c.y) * a.y -
				(d.x - c.x) * (b.y - a.y) * c.y) / denom;

			return new Point(x, y);
		}

		/// <summary>
		/// Adds one tick view for each minor tick that is not also a major tick. Ticks whose
		/// position is missing or NaN, or whose line cannot be built, are skipped.
		/// </summary>
		protected override void _layoutMinorTickViews()
		{
			bool isNear = _position() == AxisPosition.Near;
			double startAngle = _calStartAngle();
			bool horizontal = _orientation() == Orientation.Horizontal;
			double tickSize = _minorTickSize(),
				axisHeight = _getTickHeightBelowAxis(_minorTicks(), _minorTickSize()),
				axisLineWidth = _calAxisLineWidth(_minorTicks()),
				axisRadius = _calTickAxisRadius(axisLineWidth);

			List<double> majorIndices = _scaleModel._scale._getMajorTicks(),
				minorIndices = _scaleModel._scale._getMinorTicks();
			double radiusOffset = _getRadiusOffset(),
				radius = _radius,
				cx = _cx,
				cy = _cy;

			for (int i = 0; i < minorIndices.Count; i++)
			{
				double minorIndex = minorIndices[i];
				if (majorIndices.IndexOf(minorIndex) >= 0)
				{
					continue;
				}

				IAxisScaleModel axis = _scaleModel;
				// A horizontal axis measures distance from the center, so the radius offset is
				// added before mapping; angular axes map the raw value.
				double? point = axis._value(minorIndex + (horizontal ? radiusOffset : 0));
				if (!point.HasValue || Functions.isNaN(point))
				{
					continue;
				}

				_RotatedLine line = _createMinorTickLine(horizontal, point.Value, cx, cy, radius, startAngle, tickSize, axisHeight, axisLineWidth, axisRadius, majorIndices, minorIndices, i, isNear);
				if (line == null)
				{
					continue;
				}

				IAxisTickView tickView = _createTickView(minorIndex, line);
				_minorTickViews().Add(tickView);
			}
		}

		/// <summary>
		/// For a horizontal axis value is a distance from the center. Otherwise it is an angle, and
		/// the tick is placed on the straight polygon edge between the surrounding major ticks.
		/// </summary>
		private _RotatedLine _createMinorTickLine(bool horizontal, double value, double cx, double cy, double radius, double startAngle, double tickSize, double axisHeight, double axisLineWidth, double axisRadius, List<double> majorIndices, List<double> minorIndices, int index, bool isNear)
		{
			if (horizontal)
			{
				// Positions within 0.01 outside the range 0 to radius are still accepted to absorb
				// rounding: with radius 100, 100.005 is kept and 100.02 is dropped.
				if (value < 0 && Math.abs(value) > 0.01)
				{
					return null;
				}

				if (value - radius > 0.01)
				{
					return null;
				}

				// The tick starts on the axis line, pushed sideways along the perpendicular of the
				// start angle by the line width, to one side for Near and the other for Far; the
				// two length arguments are swapped between the cases.
				double x = Math.cos(startAngle) * value + cx + Math.sin(startAngle) * axisLineWidth * (isNear ? 1 : -1);
				double y = Math.sin(startAngle) * value + cy - Math.cos(startAngle) * axisLineWidth * (isNear ? 1 : -1);

				if (isNear)
				{
					return new _RotatedLine(x, y, tickSize - axisHeight, axisHeight, startAngle);
				}

				return new _RotatedLine(x, y, axisHeight, tickSize - axisHeight, startAngle);
			}

			// Walks from the tick's neighbors to the nearest minor values that are also major
			// ticks. The left walk stops at index 0 whatever that value is, and the right walk can
			// reach minorIndices.Count, which leaves endTick null.
			int startIndex = index > 0 ? index - 1 : 0;
			int endIndex = index < minorIndices.Count - 1 ? index + 1 : minorIndices.Count - 1;

			while (startIndex > 0 && majorIndices.IndexOf(minorIndices[startIndex]) < 0)
			{
				startIndex--;
			}

			while (endIndex < minorIndices.Count && majorIndices.IndexOf(minorIndices[endIndex]) < 0)
			{
				endIndex++;
			}

			double? startTick = null;
			double? endTick = null;
			if (startIndex >= 0 && startIndex < minorIndices.Count)
			{
				startTick = minorIndices[startIndex];
			}

			if (endIndex >= 0 && endIndex < minorIndices.Count)
			{
				endTick = minorIndices[endIndex];
			}

			double? startPosition = _scaleModel._value(startTick);
			double? endPosition = _scaleModel._value(endTick);
			// p1 and p2 are the ends of the polygon edge on the circle of axisRadius; meeting that
			// edge with the line from the center through the tick puts the tick on the edge.
			IPoint p1 = new Point(cx + Math.cos(startPosition) * axisRadius, cy + Math.sin(startPosition) * axisRadius);
			IPoint p2 = new Point(cx + Math.cos(endPosition) * axisRadius, cy + Math.sin(endPosition) * axisRadius);
			double radians = value;
			double tickX = cx + Math.cos(radians) * axisRadius;
			double tickY = cy + Math.sin(radians) * axisRadius;

			// When both edge ends coincide there is no edge to intersect, so that point is used
			// directly; parallel lines produce no tick.
			IPoint perpendicularPoint = p1.equalsWith(p2) ? p1 : _intersect(p1, p2, new Point(tickX, tickY), new Point(cx, cy));
			if (perpendicularPoint == null)
			{
				return null;
			}

			if (isNear)
			{
				// The rotation is the tick angle minus a quarter turn, the same convention the
				// major radial gridlines use.
				return new _RotatedLine(perpendicularPoint.x, perpendicularPoint.y, axisHeight, tickSize - axisHeight, radians - Math.PI / 2);
			}

			return new _RotatedLine(perpendicularPoint.x, perpendicularPoint.y, tickSize - axisHeight, axisHeight, radians - Math.PI / 2);
		}

		/// <summary>
		/// Adds one gridline per major tick when the major grid is on; a set origin angle replaces
		/// the start angle.
		/// </summary>
		protected override void _layoutMajorGridLineViews()
		{
			double startAngle = _startAngle();
			double? originAngle = _getOriginAngle();
			if (originAngle.HasValue)
			{
				originAngle = _getOriginAngle();
				startAngle = originAngle.Value;
			}

			bool isHorizontal = _orientation() == Orientation.Horizontal;
			if (!_majorGrid())
			{
				return;
			}

			List<double> majorIndices = _scaleModel._scale._getMajorTicks();
			double offset = _getRadiusOffset(),
				radius = _radius,
				innerRadius = _innerRadius,
				cx = _cx,
				cy = _cy,
				sweep = _sweep;

			foreach (double majorIndex in majorIndices)
			{
				IAxisScaleModel axisModel = _scaleModel;
				double? point = axisModel._value(majorIndex + (isHorizontal ? offset : 0));
				if (!point.HasValue || Functions.isNaN(point))
				{
					continue;
				}

				if (isHorizontal)
				{
					double value = point.Value;
					if (value < 0 && Math.abs(value) > 0.01)
					{
						continue;
					}

					if (value - radius > 0.01)
					{
						continue;
					}

					// distance equals the absolute value of value because the center is subtracted
					// back out: value 40 gives 40.
					double cosine = Math.cos(startAngle) * value + cx,
						sine = Math.sin(startAngle) * value + cy,
						distance = Math.sqrt(Math.pow(cosine - cx, 2) + Math.pow(sine - cy, 2));
					// A NaN sweep means a full circle of 2π.
					double sweepAngle = Functions.isNaN(sweep) ? 2 * Math.PI : sweep;

					// The ring's corners come from the partner axis's tick angles, so
					// _otherAxisView must already be set.
					IGridLineView gridLineView = new _PolygonalGridLineView(this, majorIndex, true, new Point(cx, cy), distance, startAngle, sweepAngle, _getGridlineAngles());
					_majorGridLineViews().Add(gridLineView);
				}
				else
				{
					double angle = point.Value;
					// Since sin(angle - π/2) is -cos(angle) and cos(angle - π/2) is sin(angle),
					// the start is the outer circle at angle and the end is the inner circle at
					// innerRadius * radius.
					double rotation = angle - Math.PI / 2;
					double startX = cx - Math.sin(rotation) * radius,
						startY = cy + Math.cos(rotation) * radius,
						endX = cx - Math.sin(rotation) * innerRadius * radius,
						endY = cy + Math.cos(rotation) * innerRadius * radius;

					IGridLineView gridLineView = new _RadialGridLineView(this, majorIndex, true, new Point(startX, startY), new Point(endX, endY), rotation);
					_majorGridLineViews().Add(gridLineView);
				}
			}
		}

		/// <summary>
		/// Mirrors the major gridlines for minor ticks that are not major ticks. The difference is
		/// that angular lines are bounded by polygon edges instead of circles.
		/// </summary>
		protected override void _layoutMinorGridLineViews()
		{
			double startAngle = _startAngle();
			double? originAngle = _getOriginAngle();
			if (originAngle.HasValue)
			{
				originAngle = _getOriginAngle();
				startAngle = originAngle.Value;
			}

			bool isHorizontal = _orientation() == Orientation.Horizontal;
			if (!_minorGrid())
			{
				return;
			}

			List<double> majorIndices = _scaleModel._scale._getMajorTicks(),
				minorIndices = _scaleModel._scale._getMinorTicks();
			double offset = _getRadiusOffset(),
				radius = _radius,
				innerRadius = _innerRadius,
				cx = _cx,
				cy = _cy,
				sweep = _sweep;

			for (int i = 0; i < minorIndices.Count; i++)
			{
				double minorIndex = minorIndices[i];
				if (majorIndices.IndexOf(minorIndex) >= 0)
				{
					continue;
				}

				IAxisScaleModel axisModel = _scaleModel;
				double? point = axisModel._value(minorIndex + (isHorizontal ? offset : 0));
				if (!point.HasValue || Functions.isNaN(point))
				{
					continue;
				}

				if (isHorizontal)
				{
					double value = point.Value;
					if (value < 0 && Math.abs(value) > 0.01)
					{
						continue;
					}

					if (value - radius > 0.01)
					{
						continue;
					}

					double cosine = Math.cos(startAngle) * value + cx,
						sine = Math.sin(startAngle) * value + cy,
						distance = Math.sqrt(Math.pow(cosine - cx, 2) + Math.pow(sine - cy, 2));
					double sweepAngle = Functions.isNaN(sweep) ? 2 * Math.PI : sweep;

					IGridLineView gridLineView = new _PolygonalGridLineView(this, minorIndex, false, new Point(cx, cy), distance, startAngle, sweepAngle, _getGridlineAngles());
					_minorGridLineViews().Add(gridLineView);
				}
				else
				{
					// As in _createMinorTickLine, left and right walk to the nearest major ticks
					// on each side, whose positions bound the polygon edges this line runs
					// between.
					int left = i > 0 ? i - 1 : 0;
					int right = i < minorIndices.Count - 1 ? i + 1 : minorIndices.Count - 1;

					while (left > 0 && majorIndices.IndexOf(minorIndices[left]) < 0)
					{
						left--;
					}

					while (right < minorIndices.Count && majorIndices.IndexOf(minorIndices[right]) < 0)
					{
						right++;
					}

					double majorValue = ArrayExtension.@get(minorIndices, left);
					double minorValue = ArrayExtension.@get(minorIndices, right);
					double angle = point.Value;
					double majorPosition = _scaleModel._value(majorValue).Value;
					double minorPosition = _scaleModel._value(minorValue).Value;

					double tickX = cx + Math.cos(angle) * radius,
						tickY = cy + Math.sin(angle) * radius;
					IPoint outerOne = new Point(cx + Math.cos(majorPosition) * radius, cy + Math.sin(majorPosition) * radius);
					IPoint outerTwo = new Point(cx + Math.cos(minorPosition) * radius, cy + Math.sin(minorPosition) * radius);
					IPoint innerOne = new Point(cx + Math.cos(majorPosition) * innerRadius * radius, cy + Math.sin(majorPosition) * innerRadius * radius);
					IPoint innerTwo = new Point(cx + Math.cos(minorPosition) * innerRadius * radius, cy + Math.sin(minorPosition) * innerRadius * radius);
					IPoint tickPoint = new Point(tickX, tickY);

					// Each end is where the line from the center through the tick meets the outer
					// or inner polygon edge, so the gridline spans exactly between the two
					// polygons; coinciding edge ends are used directly.
					IPoint start = outerOne.equalsWith(outerTwo) ? outerOne : _intersect(outerOne, outerTwo, tickPoint, new Point(cx, cy));
					IPoint end = innerOne.equalsWith(innerTwo) ? innerOne : _intersect(innerOne, innerTwo, tickPoint, new Point(cx, cy));

					IGridLineView gridLineView = new _RadialGridLineView(this, minorIndex, false, start, end, angle);
					_minorGridLineViews().Add(gridLineView);
				}
			}
		}

		/// <summary>
		/// Draws nothing during the label pass, when the axis line is off, or when the position is
		/// None. Those returns come before any transform, so every path leaves the transform stack
		/// balanced.
		/// </summary>
		protected override void _renderAxisLine(IRender render, IRenderContext context)
		{
			if (context._renderLabel) return;
			if (!_axisLine()) return;
			if (_position() == AxisPosition.None) return;

			double startAngle = _startAngle();
			render.beginTransform();
			_OptionUtility._applyTextStyleOption(render, _definition._option.titleStyle);
			double width = _getAxisLineWidth();

			if (_orientation() == Orientation.Horizontal)
			{
				double? position = _getOriginAngle();
				if (position.HasValue)
				{
					position = _getOriginAngle();
					startAngle = position.Value;
				}

				// The horizontal axis line runs along the start (or origin) angle from the inner
				// to the outer radius, shifted sideways by half the line width.
				double outerX = _cx + Math.sin(startAngle) * width / 2 + Math.cos(startAngle) * _radius,
					outerY = _cy - Math.cos(startAngle) * width / 2 + Math.sin(startAngle) * _radius,
					innerX = _cx + Math.sin(startAngle) * width / 2 + Math.cos(startAngle) * _innerRadius * _radius,
					innerY = _cy - Math.cos(startAngle) * width / 2 + Math.sin(startAngle) * _innerRadius * _radius;

				render.beginTransform();
				_StyleUtility._applyStyle(render, _defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, _lineStyle());
				render.drawLine(innerX, innerY, outerX, outerY, null, null);
				render.restoreTransform();
			}
			else
			{
				render.beginTransform();
				_StyleUtility._applyStyle(render, _defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, _lineStyle());

				// Far draws inside the hole and Near outside the outer radius, each half a line
				// width away from the plot; an origin radius replaces both. Example: _radius 100,
				// _innerRadius 0.2 and width 4 give 18 for Far and 102 for Near.
				double radius = _position() == AxisPosition.Far
					? _radius * _innerRadius - width / 2
					: _radius + width / 2;
				if (radius < 0)
				{
					radius = 0;
				}

				double? originRadius = _getOriginRadius();
				if (originRadius.HasValue)
				{
					originRadius = _getOriginRadius();
					radius = originRadius.Value + width / 2;
				}

				// Corners sit at this axis's own tick angles.
				List<double> angles = __angles(this);
				_Polyline polyline = new _Polyline(new List<double>(), new List<double>());
				if (angles != null)
				{
					for (int i = 0; i < angles.Count; i++)
					{
						double angle = angles[i];
						double x = Math.cos(angle) * radius + _cx,
							y = Math.sin(angle) * radius + _cy;

						polyline.InterpolatedXs.Add(x);
						polyline.InterpolatedYs.Add(y);
					}
				}

				// The current fill is saved and set to none so the polyline is only stroked, then
				// restored so later drawing keeps the previous fill.
				IColor fill = render.fill;
				_StyleUtility._applyFill(render, _CssColor.NoneColor());
				render.drawLines(polyline.InterpolatedXs, polyline.InterpolatedYs, null, null);
				_StyleUtility._applyFill(render, fill);
				render.restoreTransform();
			}

			render.restoreTransform();
		}
	}
}
