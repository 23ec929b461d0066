/*
 * Lays out and draws one axis of a radar-style chart whose rings are polygons instead of circles.
 * Horizontal orientation is the radial value axis laid along the start angle; the other
 * orientation is the angular axis around the rim. Polygon corners come from __angles, which turns
 * an axis's ticks plus its minimum and maximum into angles. The radial axis takes its gridline
 * corners from the partner axis given to _setOtherAxisView, so that call must come before gridline
 * layout. Minor ticks and minor gridlines on the angular axis sit on the straight edge between the
 * surrounding major ticks, found with _getIntersection.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Overrides the shape, tick, gridline and axis line steps of _RadialAxisView so that whatever
	/// follows the rim runs along straight edges between tick angles.
	/// </summary>
	public class _PolygonalAxisView : _RadialAxisView, IPolygonalAxisView
	{
		/// <summary>
		/// Partner axis whose tick angles become the corners of this axis's polygonal gridlines; it
		/// stays null until _setOtherAxisView is called.
		/// </summary>
		private IAxisView _otherAxisView;

		public _PolygonalAxisView(ICoordinateSystemView coordinateSystemView, IAxisDefinition definition) : base(coordinateSystemView,definition)
		{
		}

		public void _setOtherAxisView(IAxisView otherAxisView)
		{

			this._otherAxisView = otherAxisView;
		}


		/// <summary>
		/// Corners for the radial axis's ring gridlines, taken from the partner axis;
		/// _otherAxisView must be set first, because __angles reads its scale model.
		/// </summary>
		protected List<double> _getGridlineAngles()
		{

			return this.__angles(this._otherAxisView);
		}

		/// <summary>
		/// Builds the area the axis occupies.
		/// </summary>
		public override IShape _shape()
		{
			// Radial axis: a rotated rectangle along the start angle that spans the band from the
			// inner radius to the rim, centred at the band midpoint and moved sideways by half the
			// axis height. Example: radius 100 and _innerRadius 0.2 give width 80 and a centre 60
			// from (_cx, _cy).
			if (this._orientation() == Orientation.Horizontal)
			{
				var angle = this._startAngle();
				var angularRadialAxisWidth = (1 - this._innerRadius) * this._radius;
				var axisHeight = this._getAxisHeight();
				var cx = this._cx + Math.cos(angle) * (this._radius - angularRadialAxisWidth / 2) + Math.sin(angle) * axisHeight / 2;
				var cy = this._cy + Math.sin(angle) * (this._radius - angularRadialAxisWidth / 2) - Math.cos(angle) * axisHeight / 2;
				return new _RectangleShape(cx, cy, angularRadialAxisWidth, axisHeight, angle);
			}

			// Angular axis: the band is one unit thick without labels, or is sized from the label
			// annotation size when labels are shown.
			double annoOffset = 1;
			var renderLabel = this._labels();
			if (renderLabel != AxisPosition.None)
			{
				// w/ labels
				annoOffset = Math.b(this._annoSize.width, this._annoSize.height);
			}

			double innerR = this._radius;
			double outerR = this._radius + annoOffset;
			// Near puts the band outside the rim; Far puts it just inside the inner hole, clamped
			// so the inner edge never passes the centre.
			if (this._position() == AxisPosition.Far)
			{
				outerR = this._innerRadius * this._radius;
				innerR = outerR - annoOffset;
				if (innerR < 0)
				{
					innerR = 0;
				}
			}

			var points = new List<IPoint>();
			var angles = this.__angles(this);
			// Outer corners are added in angle order and inner corners in reverse, so the points
			// walk once around a closed ring. With two or fewer angles no ring can form and the
			// polygon stays empty.
			if (angles.Count > 2)
			{
				for (int i = 0; i < angles.Count; i++)
				{
					var angle = angles[i];
					var x = Math.cos(angle) * outerR + this._cx;
					var y = Math.sin(angle) * outerR + this._cy;
					ArrayExtension.push(points, new IPoint[] { new Point(x, y) });
				}
				for (int i = angles.Count - 1; i >= 0; i--)
				{
					var angle = angles[i];
					var x = Math.cos(angle) * innerR + this._cx;
					var y = Math.sin(angle) * innerR + this._cy;
					ArrayExtension.push(points, new IPoint[] { new Point(x, y) });
				}
			}
			return new _PolygonShape(points);
		}

		/// <summary>
		/// Maps an axis's ticks to angles through its scale model. The minimum and maximum are
		/// added at the ends when they are not ticks themselves, so the polygon covers the full
		/// range: minimum 0, ticks 10, 20, 30 and maximum 35 yield the angles of 0, 10, 20, 30 and
		/// 35. No ticks gives an empty list.
		/// </summary>
		public List<double> __angles(IAxisView axisView)
		{
			var ticks = axisView._scaleModel._ticks();
			if (ticks.Count == 0)
			{
				return new List<double>();
			}
			var angles = new List<double>();
			var min = axisView._scaleModel._minimum;
			if (min != ticks[0])
			{
				ArrayExtension.push(angles, new double[] { (double)axisView._scaleModel._value(axisView._scaleModel._minimum) });
			}

			for (int i = 0; i < ticks.Count; i++)
			{
				var tickAngle = axisView._scaleModel._value(ticks[i]);
				// Ticks that map to no value are dropped, not added as corners.
				if (Functions.isNaN(tickAngle) || tickAngle == null)
				{
					continue;
				}

				ArrayExtension.push(angles, new double[] { (double)tickAngle });
			}

			var max = axisView._scaleModel._maximum;
			if (max != ticks[ticks.Count - 1])
			{
				ArrayExtension.push(angles, new double[] { (double)axisView._scaleModel._value(axisView._scaleModel._maximum) });
			}

			return angles;
		}
		/// <summary>
		/// Intersects the infinite line through p1 and p2 with the one through p3 and p4; t and u
		/// are the x and y of the crossing point. A zero divisor means the lines are parallel, and
		/// null is returned.
		/// </summary>
		private IPoint _getIntersection(IPoint p1, IPoint p2, IPoint p3, IPoint p4)
		{
			var divisor = ((p2.y - p1.y) * (p4.x - p3.x)) - (((p1.x - p2.x)) * (p3.y - p4.y));
			if (divisor == 0) { return null; }
			var t = ((p2.x - p1.x) * (p4.x - p3.x) * (p3.y - p1.y) + (p2.y - p1.y) * (p4.x - p3.x) * p1.x - (p4.y - p3.y) * (p2.x - p1.x) * p3.x) / divisor;
			var u = -((p2.y - p1.y) * (p4.y - p3.y) * (p3.x - p1.x) + (p2.x - p1.x) * (p4.y - p3.y) * p1.y - (p4.x - p3.x) * (p2.y - p1.y) * p3.y) / divisor;
			return new Point(t, u);
		}

		/// <summary>
		/// Builds one tick view for each minor tick that is not also a major tick. On the radial
		/// axis the tick is shifted by the radius offset before mapping, as the gridlines are.
		/// </summary>
		protected override void _layoutMinorTickViews()
		{
			var isNearPos = this._position() == AxisPosition.Near;
			var startAngle = this._calStartAngle();
			var isHorizontal = this._orientation() == Orientation.Horizontal;
			var size = this._minorTickSize();
			var length = this._getTickHeightBelowAxis(this._minorTicks(), this._minorTickSize());
			var tickAxisWidth = this._calAxisLineWidth(this._minorTicks());
			var tickAxisRadius = this._calTickAxisRadius(tickAxisWidth);
			var majorTicks = this._scaleModel._scale._getMajorTicks();
			var minorTicks = this._scaleModel._scale._getMinorTicks();
			var offset = this._getRadiusOffset();
			var radius = this._radius;
			var cx = this._cx;
			var cy = this._cy;
			for (int i = 0; i < minorTicks.Count; i++)
			{
				var tick = minorTicks[i];
				if (ArrayExtension.indexOf(majorTicks, tick) >= 0)
				{
					continue;
				}

				var v = this._scaleModel._value(tick + (isHorizontal ? offset : 0));
				if (v == null || Functions.isNaN(v))
				{
					continue;
				}

				var line = this._calMinorTickLine(isHorizontal, (double)v, cx, cy, radius, startAngle, size, length, tickAxisWidth, tickAxisRadius, majorTicks, minorTicks, i, isNearPos);
				// A null line means the tick falls outside the drawable range, so it gets no view.
				if (line == null)
				{
					continue;
				}
				var tickView = this._createTickView(tick, line);
				ArrayExtension.push(this._minorTickViews(), new IAxisTickView[] { tickView });
			}
		}
		/// <summary>
		/// Returns the line for one minor tick, where tick is already the mapped value: a radius on
		/// the radial axis, an angle on the angular axis.
		/// </summary>
		private _RotatedLine _calMinorTickLine(bool isHorizontal, double tick, double cx, double cy, double radius, double startAngle, double size, double tickHeightBelowAxis, double tickLineWidth, double tickAxisRadius, List<double> majors, List<double> minors, int index, bool isNearPos)
		{
			if (isHorizontal)
			{
				// Values more than 0.01 below zero or beyond the radius are off the axis; the
				// tolerance keeps ticks that land on the ends only through rounding.
				if (tick < 0 && Math.abs(tick) > 0.01)
				{
					return null;
				}
				if (tick - radius > 0.01)
				{
					return null;
				}

				// Point at distance tick along the start angle, moved perpendicular by the tick
				// line width toward the near or far side; the two lengths passed to the line swap
				// between Near and Far.
				var x = Math.cos(startAngle) * tick + cx + Math.sin(startAngle) * tickLineWidth * (isNearPos ? 1 : -1);
				var y = Math.sin(startAngle) * tick + cy - Math.cos(startAngle) * tickLineWidth * (isNearPos ? 1 : -1);
				if (isNearPos)
				{
					return new _RotatedLine(x, y, size - tickHeightBelowAxis, tickHeightBelowAxis, startAngle);
				}
				else
				{
					return new _RotatedLine(x, y, tickHeightBelowAxis, size - tickHeightBelowAxis, startAngle);
				}
			}
			else
			{
				// Walks outward from the neighbours of index to the nearest minor ticks that are
				// also major, which are the corners of the edge this tick lies on. Example: majors
				// 0, 10, 20 and minors 0, 2, … 20; minor 6 at index 3 walks back to index 0 (value
				// 0) and forward to index 5 (value 10). The backward walk stops at index 0 whether
				// or not that tick is major.
				var prevIndex = index > 0 ? index - 1 : 0;
				var nextIndex = index < minors.Count - 1 ? index + 1 : minors.Count - 1;
				while (prevIndex > 0 && ArrayExtension.indexOf(majors, minors[prevIndex]) < 0)
				{
					prevIndex--;
				}
				while (nextIndex < minors.Count && ArrayExtension.indexOf(majors, minors[nextIndex]) < 0)
				{
					nextIndex++;
				}

				double? prevTick = null;
				double? nextTick = null;
				if (prevIndex >= 0 && prevIndex < minors.Count)
				{
					prevTick = minors[prevIndex];
				}
				if (nextIndex >= 0 && nextIndex < minors.Count)
				{
					nextTick = minors[nextIndex];
				}

				var prevAngle = this._scaleModel._value(prevTick);
				var nextAngle = this._scaleModel._value(nextTick);
				// The tick sits where the ray from the centre through its angle meets the chord
				// between the two corner points; when both corners coincide, that corner is used.
				IPoint p1 = new Point(cx + Math.cos(prevAngle) * tickAxisRadius, cy + Math.sin(prevAngle) * tickAxisRadius);
				IPoint p2 = new Point(cx + Math.cos(nextAngle) * tickAxisRadius, cy + Math.sin(nextAngle) * tickAxisRadius);
				var angle = tick;
				var tickX = cx + Math.cos(angle) * tickAxisRadius;
				var tickY = cy + Math.sin(angle) * tickAxisRadius;
				var pt = p1.equalsWith(p2) ? p1 : this._getIntersection(p1, p2, new Point(tickX, tickY), new Point(cx, cy));
				if (pt == null)
				{
					return null;
				}
				if (isNearPos)
				{
					return new _RotatedLine(pt.x, pt.y, tickHeightBelowAxis, size - tickHeightBelowAxis, angle - Math.PI / 2d);
				}
				else
				{
					return new _RotatedLine(pt.x, pt.y, size - tickHeightBelowAxis, tickHeightBelowAxis, angle - Math.PI / 2d);
				}
			}
		}
		/// <summary>
		/// Major gridlines, starting from the origin angle when one is set. Radial-axis ticks
		/// become polygon rings through the partner axis's tick angles, and angular-axis ticks
		/// become straight spokes.
		/// </summary>
		protected override void _layoutMajorGridLineViews()
		{
			var startAngle = this._startAngle();
			var originAngle = this._getOriginAngle();
			if (originAngle != null)
			{
				startAngle = (double)originAngle;
			}
			var isHorizontal = this._orientation() == Orientation.Horizontal;
			if (!this._majorGrid())
			{
				return;
			}
			var tickPositions = this._scaleModel._scale._getMajorTicks();
			var gridSize = this._getRadiusOffset();
			var radius = this._radius;
			var innerRadius = this._innerRadius;
			var cx = this._cx;
			var cy = this._cy;
			var sweep = this._sweep;
			foreach (var tick in tickPositions)
			{
				var value = this._scaleModel._value(tick + (isHorizontal ? gridSize : 0));
				if (value == null || Functions.isNaN(value))
				{
					continue;
				}
				if (isHorizontal)
				{
					var r = (double)value;
					if (r < 0 && Math.abs(r) > 0.01)
					{
						continue;
					}
					if (r - radius > 0.01)
					{
						continue;
					}

					var aX = Math.cos(startAngle) * r + cx;
					var aY = Math.sin(startAngle) * r + cy;
					// len is the ring's distance from the centre, which equals the absolute value
					// of r.
					var len = Math.sqrt(Math.pow(aX - cx, 2) + Math.pow(aY - cy, 2));
					double sweepAngle;
					// A NaN sweep means the rings cover a full turn.
					if (Functions.isNaN(sweep))
					{
						sweepAngle = 2 * Math.PI;
					}
					else
					{
						sweepAngle = sweep;
					}

					var tickGridLines = this._getGridlineAngles();
					var gl = new _PolygonalGridLineView(this, tick, true, new Point(cx, cy), len, startAngle, sweepAngle, tickGridLines);
					ArrayExtension.push(this._majorGridLineViews(), new IGridLineView[] { gl });
				}
				else
				{
					// cx - sin(angle - π/2)·radius equals cx + cos(angle)·radius, and likewise for
					// y, so the spoke runs along the tick angle from the inner-radius fraction out
					// to the rim.
					var angle = (double)value;
					var outerLoc = cx - Math.sin(angle - Math.PI / 2) * radius;
					var outerLoc_y = cy + Math.cos(angle - Math.PI / 2) * radius;
					var innerLoc = cx - Math.sin(angle - Math.PI / 2) * innerRadius * radius;
					var innerLoc_y = cy + Math.cos(angle - Math.PI / 2) * innerRadius * radius;
					var gl = new _RadialGridLineView(this, tick, true, new Point(outerLoc, outerLoc_y), new Point(innerLoc, innerLoc_y), angle - Math.PI / 2);
					ArrayExtension.push(this._majorGridLineViews(), new IGridLineView[] { gl });
				}
			}
		}

		/// <summary>
		/// Handles minor ticks that are not already major in the same way as the major gridlines.
		/// On the angular axis each spoke is clipped, at both the rim and the inner radius, to the
		/// polygon edge between the surrounding major ticks, so that it ends on the straight rings
		/// and not on the circle.
		/// </summary>
		protected override void _layoutMinorGridLineViews()
		{
			var startAngle = this._startAngle();
			var originAngle = this._getOriginAngle();
			if (originAngle != null)
			{
				startAngle = (double)originAngle;
			}
			var isHorizontal = this._orientation() == Orientation.Horizontal;
			if (!this._minorGrid())
			{
				return;
			}
			var majorTicks = this._scaleModel._scale._getMajorTicks();
			var minorTicks = this._scaleModel._scale._getMinorTicks();
			var gridSize = this._getRadiusOffset();
			var radius = this._radius;
			var innerRadius = this._innerRadius;
			var cx = this._cx;
			var cy = this._cy;
			var sweep = this._sweep;

			for (var i = 0; i < minorTicks.Count; i++)
			{
				var tick = minorTicks[i];
				if (ArrayExtension.indexOf(majorTicks, tick) >= 0)
				{
					continue;
				}

				var value = this._scaleModel._value(tick + (isHorizontal ? gridSize : 0));
				if (value == null || Functions.isNaN(value))
				{
					continue;
				}
				if (isHorizontal)
				{
					var r = (double)value;
					if (r < 0 && Math.abs(r) > 0.01)
					{
						continue;
					}
					if (r - radius > 0.01)
					{
						continue;
					}

					var aX = Math.cos(startAngle) * r + cx;
					var aY = Math.sin(startAngle) * r + cy;
					var len = Math.sqrt(Math.pow(aX - cx, 2) + Math.pow(aY - cy, 2));
					double sweepAngle;
					if (Functions.isNaN(sweep))
					{
						sweepAngle = 2 * Math.PI;
					}
					else
					{
						sweepAngle = sweep;
					}

					var tickGridLines = this._getGridlineAngles();
					var gl = new _PolygonalGridLineView(this, tick, false, new Point(cx, cy), len, startAngle, sweepAngle, tickGridLines);
					ArrayExtension.push(this._minorGridLineViews(), new IGridLineView[] { gl });
				}
				else
				{
					// Same neighbour walk as in _calMinorTickLine; it picks the major ticks on
					// either side of this minor tick.
					var prevIndex = i > 0 ? i - 1 : 0;
					var nextIndex = i < minorTicks.Count - 1 ? i + 1 : minorTicks.Count - 1;
					while (prevIndex > 0 && ArrayExtension.indexOf(majorTicks, minorTicks[prevIndex]) < 0)
					{
						prevIndex--;
					}
					while (nextIndex < minorTicks.Count && ArrayExtension.indexOf(majorTicks, minorTicks[nextIndex]) < 0)
					{
						nextIndex++;
					}

					var prevTick = ArrayExtension.@get<double>(minorTicks, prevIndex);
					var nextTick = ArrayExtension.@get<double>(minorTicks, nextIndex);
					var angle = (double)value;
					var prevAngle = (double)this._scaleModel._value(prevTick);
					var nextAngle = (double)this._scaleModel._value(nextTick);
					var tickX = cx + Math.cos(angle) * radius;
					var tickY = cy + Math.sin(angle) * radius;
					IPoint outer1 = new Point(cx + Math.cos(prevAngle) * radius, cy + Math.sin(prevAngle) * radius);
					IPoint outer2 = new Point(cx + Math.cos(nextAngle) * radius, cy + Math.sin(nextAngle) * radius);
					IPoint inner1 = new Point(cx + Math.cos(prevAngle) * innerRadius * radius, cy + Math.sin(prevAngle) * innerRadius * radius);
					IPoint inner2 = new Point(cx + Math.cos(nextAngle) * innerRadius * radius, cy + Math.sin(nextAngle) * innerRadius * radius);
					IPoint tickPt = new Point(tickX, tickY);
					// The ray from the centre through the tick point crosses each chord where the
					// spoke must end; equal endpoints reuse that single point.
					var outerLoc = outer1.equalsWith(outer2) ? outer1 : this._getIntersection(outer1, outer2, tickPt, new Point(cx, cy));
					var innerLoc = inner1.equalsWith(inner2) ? inner1 : this._getIntersection(inner1, inner2, tickPt, new Point(cx, cy));
					var gl = new _RadialGridLineView(this, tick, false, outerLoc, innerLoc, angle);
					ArrayExtension.push(this._minorGridLineViews(), new IGridLineView[] { gl });
				}
			}
		}

		/// <summary>
		/// Draws the axis line unless only labels are being rendered or the axis line is off or has
		/// no position. The outer beginTransform is paired with the final restoreTransform, and
		/// each branch pushes and pops its own state for the line style.
		/// </summary>
		protected override void _renderAxisLine(IRender render, IRenderContext context)
		{

			if (context._renderLabel)
			{
				/** Skip axis line rendering if only axis label need to be rendered */
				return;
			}
			if (!this._axisLine() || this._position() == AxisPosition.None)
			{
				return;
			}

			var angle = this._startAngle();
			render.beginTransform();

			/** Apply options to line text */
			_OptionUtility._applyTextStyleOption(render, this._definition._option.titleStyle);
			var width = this._getAxisLineWidth();
			// Radial axis: a straight line from the inner radius to the rim along the start or
			// origin angle, moved sideways by half the line width so one edge of the stroke lies
			// on the angle.
			if (this._orientation() == Orientation.Horizontal)
			{
				var originAngle = this._getOriginAngle();
				if (originAngle != null)
				{
					angle = (double)originAngle;
				}

				var x1 = this._cx + Math.sin(angle) * width / 2 + Math.cos(angle) * this._radius;
				var y1 = this._cy - Math.cos(angle) * width / 2 + Math.sin(angle) * this._radius;
				var x2 = this._cx + Math.sin(angle) * width / 2 + Math.cos(angle) * this._innerRadius * this._radius;
				var y2 = this._cy - Math.cos(angle) * width / 2 + Math.sin(angle) * this._innerRadius * this._radius;
				/** Line rendering */
				render.beginTransform();
				_StyleUtility._applyStyle(render, this._defaultLineStyle());
				_OptionUtility._applyLineStyleOption(render, this._lineStyle());
				render.drawLine(x2, y2, x1, y1, null, null);
				render.restoreTransform();
			}
			else
			{
				render.beginTransform();

				/** Apply default line style */
				_StyleUtility._applyStyle(render, this._defaultLineStyle());

				/** Apply options to line */
				_OptionUtility._applyLineStyleOption(render, this._lineStyle());
				// Far draws the polygon inside the inner hole and Near outside the rim, each
				// offset by half the line width so the stroke sits clear of the plot; a set origin
				// radius replaces both. Example: radius 100, _innerRadius 0.3, width 2 and Far
				// give r = 29.
				double r;
				if (this._position() == AxisPosition.Far)
				{
					r = this._radius * this._innerRadius - width / 2;
				}
				else
				{
					r = this._radius + width / 2;
				}
				if (r < 0)
				{
					r = 0;
				}
				var origin = this._getOriginRadius();
				if (origin != null)
				{
					r = (double)origin + width / 2;
				}

				var angles = this.__angles(this);
				var polyLine = new _Polyline(new List<double>(), new List<double>());
				if (angles != null)
				{
					for (int i = 0; i < angles.Count; i++)
					{
						var t = angles[i];
						var x = Math.cos(t) * r + this._cx;
						var y = Math.sin(t) * r + this._cy;
						ArrayExtension.push(polyLine._xs, new double[] { x });
						ArrayExtension.push(polyLine._ys, new double[] { y });
					}
				}

				// The fill is cleared while drawLines runs and then restored, so only the outline
				// is stroked and later drawing keeps the caller's fill.
				var fill = render.fill;
				_StyleUtility._applyFill(render, _CssColor._none());
				render.drawLines(polyLine._xs, polyLine._ys, null, null);
				_StyleUtility._applyFill(render, fill);
				render.restoreTransform();
			}
			render.restoreTransform();
		}
	}
}
