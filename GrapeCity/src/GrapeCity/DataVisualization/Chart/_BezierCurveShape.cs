/*
 * Draws a smooth curve through a list of points as a chain of cubic Bézier segments, one segment
 * between each pair of neighbouring points. The constructor checks the stroke width and then
 * samples every segment once. Each segment uses a four-value entry from the control list, and a
 * sample is kept only when it moves at least one unit away from the last kept sample. The samples
 * are stored both as one flat polyline and as one list per segment. Hit tests, containment and
 * intersection all work on these sampled lines, not on the exact curve. _calculateControlPoints
 * builds control entries in the same layout that _interpolate reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BezierCurveShape : _BaseShape, IPolylineShape, IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>, IShapePointsAccesser, ICubicBezierCurve, IPolyline, ISegmentHittestShape, ISegmentedLineShape
	{
		/// <summary>
		/// Flat sampled curve: the first origin point, then the kept samples and the end point of
		/// each segment in turn.
		/// </summary>
		private List<double> interpolatedXs;
		private List<double> interpolatedYs;
		/// <summary>
		/// One list per segment. Each list starts at origin point i and ends at point i+1, so
		/// neighbouring lists share an end point.
		/// </summary>
		private List<List<double>> segmentXs;
		private List<List<double>> segmentYs;
		/// <summary>
		/// Built on first use by _getPoints and never rebuilt afterwards.
		/// </summary>
		private List<IPoint> cachedPoints;
		private double? strokeWidthValue;

		public _BezierCurveShape(List<double> originXs, List<double> originYs, List<List<double>> controlPoints, double? strokeWidth = null)
		{
			_setStrokeWidth(strokeWidth);
			_originXs = originXs;
			_originYs = originYs;
			_controlPoints = controlPoints;
			interpolatedXs = new List<double>();
			interpolatedYs = new List<double>();
			segmentXs = new List<List<double>>();
			segmentYs = new List<List<double>>();
			// The sampling step grows with the number of points. For example, 5 points give an
			// interval of 0.01, which is about 99 t values per segment. At 500 or more points the
			// interval reaches 1, so only the segment end points are kept.
			double step = 0.002;
			double interval = Math.Min(originXs.Count, originYs.Count) * step;
			// Reads xs[0], so empty origin lists throw. It also needs at least count-1 control
			// entries, each with four values.
			_interpolate(_originXs, _originYs, interpolatedXs, interpolatedYs, segmentXs, segmentYs, _controlPoints, interval);
		}

		public List<double> _originXs
		{
			get;
			private set;
		}

		public List<double> _originYs
		{
			get;
			private set;
		}

		public List<List<double>> _controlPoints
		{
			get;
			private set;
		}

		public List<double> InterpolatedXs
		{
			get
			{
				return interpolatedXs;
			}
		}

		public List<double> InterpolatedYs
		{
			get
			{
				return interpolatedYs;
			}
		}

		public List<IPoint> points
		{
			get
			{
				// Returns clones, so callers can't change the cached points.
				return _getPoints().map(p => p.clone());
			}
		}

		[Obsolete("The \"IPolylineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
		public double? width
		{
			get
			{
				return strokeWidth;
			}
		}

		public double? strokeWidth
		{
			get
			{
				return strokeWidthValue;
			}
		}

		public List<IPoint> _getPoints()
		{
			if (cachedPoints == null)
			{
				cachedPoints = _getClosedPath(interpolatedXs, interpolatedYs);
			}
			return cachedPoints;
		}

		public override string type
		{
			get
			{
				return "Polyline";
			}
		}

		/// <summary>
		/// True when the point lies closer than the stroke-based padding to any straight piece of
		/// the sampled polyline.
		/// </summary>
		public override bool _containsInStroke(IPoint point)
		{
			var len = Math.Min(interpolatedXs.Count, interpolatedYs.Count);
			for (var i = 0; i < len - 1; i++)
			{
				if (_Util.pointToLine(interpolatedXs[i], InterpolatedYs[i], interpolatedXs[i + 1], interpolatedYs[i + 1], point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(strokeWidth))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each sampled piece whose y range covers the point, the slopes from the point to both
		/// ends are compared. A difference under 0.1, with x also in range, counts as on the line.
		/// For example, piece (0,0)-(10,10) with point (5,5) gives k0 = k1 = 1, so k = 0 and the
		/// result is true.
		/// </summary>
		public override bool _contains(IPoint point)
		{
			var len = Math.Min(interpolatedXs.Count, interpolatedYs.Count);
			for (var i = 0; i < len - 1; i++)
			{
				var x0 = interpolatedXs[i];
				var y0 = interpolatedYs[i];
				var x1 = interpolatedXs[i + 1];
				var y1 = interpolatedYs[i + 1];
				if (point.y <= Math.Max(y0, y1) && point.y >= Math.Min(y0, y1))
				{
					var k0 = (y0 - point.y) / (x0 - point.x);
					var k1 = (y1 - point.y) / (x1 - point.x);
					var k = k0 - k1;
					if (Math.Min(x0, x1) <= point.x && point.x <= Math.Max(x0, x1) && k > -0.1 && k < 0.1)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks every sampled piece against every piece of the other shape's point list. It
		/// returns false when the other shape gives no points.
		/// </summary>
		public override bool _intersectsWith(IShape other)
		{
			var points = _ShapeUtil._getShapePoints(other);
			if (points != null)
			{
				var thisPoints = _getPoints();
				for (var i = 0; i < thisPoints.Count - 1; i++)
				{
					var p00 = thisPoints[i];
					var p01 = thisPoints[i + 1];

					for (var j = 0; j < points.Count - 1; j++)
					{
						var p10 = points[j];
						var p11 = points[j + 1];
						if (_AlgorithmUtils._isCross(p00, p01, p10, p11))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Compares only the inputs (origin points, control points and stroke width). The sampled
		/// data is derived from these.
		/// </summary>
		public override bool equalsWith(IShape other)
		{
			return this == other ||
				((object)other is _BezierCurveShape &&
				_NumberEqualityComparer._numberArrayEqualityComparer._equalsWith(((object)other as _BezierCurveShape)._originYs, _originYs) &&
				_NumberEqualityComparer._numberArrayEqualityComparer._equalsWith(((object)other as _BezierCurveShape)._originXs, _originXs) &&
				this._equalsWith(((object)other as _BezierCurveShape)._controlPoints, _controlPoints, _NumberEqualityComparer._numberArrayEqualityComparer) &&
				((object)other as _BezierCurveShape).strokeWidth == strokeWidth);
		}

		public override IShape clone()
		{
			var c = new List<List<double>>();
			for (var i = 0; i < _controlPoints.Count; i++)
			{
				c.push(_controlPoints[i].slice());
			}
			// Copies the lists and goes through the constructor, so the sampling runs again for
			// the clone.
			return new _BezierCurveShape(_originXs.slice(), _originYs.slice(), c, strokeWidth);
		}

		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPolylineShape":
					return this;
				case "ICubicBezierCurve":
					return this;
				case "IShapePointsAccesser":
					return this;
				case "ISegmentHittestShape":
					return this;
				case "ISegmentedLineShape":
					return this;
			}
			return base.queryInterface(name);
		}

		public double _segmentLength
		{
			get
			{
				return Math.Min(segmentXs.Count, segmentYs.Count);
			}
		}

		/// <summary>
		/// Returns the index of the first segment, which is the segment between origin points i and
		/// i+1, that has a sampled piece within the padding. Returns -1 if none does.
		/// </summary>
		public double _hittest(IPoint point)
		{
			for (var i = 0; i < _segmentLength; i++)
			{
				var controlPointA = segmentXs[i];
				var controlpointB = segmentYs[i];
				for (var j = 0; j < Math.Min(controlPointA.Count, controlpointB.Count) - 1; j++)
				{
					if (_Util.pointToLine(controlPointA[j], controlpointB[j], controlPointA[j + 1], controlpointB[j + 1], point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(strokeWidth))
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Compares end points with exact double equality, in both directions: this curve's end to
		/// the other's start, and the other's end to this curve's start.
		/// </summary>
		public bool _isConnect(ISegmentHittestShape shape)
		{
			if (!(shape is _BezierCurveShape))
			{
				return false;
			}
			var other = shape as _BezierCurveShape;
			if (_originXs[_originXs.Count - 1] == other._originXs[0] && _originYs[_originYs.Count - 1] == other._originYs[0])
			{
				return true;
			}
			if (other._originXs[other._originXs.Count - 1] == _originXs[0] && other._originYs[other._originYs.Count - 1] == _originYs[0])
			{
				return true;
			}
			return false;
		}

		public List<List<double>> _getSegmentXs()
		{
			return segmentXs;
		}

		public List<List<double>> _getSegmentYs()
		{
			return segmentYs;
		}

		/// <summary>
		/// Pairs the coordinate lists into points up to the shorter length. The first point is not
		/// added again at the end.
		/// </summary>
		private List<IPoint> _getClosedPath(List<double> xs, List<double> ys)
		{
			var result = new List<IPoint>();
			var len = (int)Math.Min(xs.Count, ys.Count);
			for (var i = 0; i < len; i++)
			{
				result.push(new Point((xs[i]), (ys[i])));
			}
			return result;
		}

		private void _setStrokeWidth(double? value)
		{
			if (value.HasValue)
			{
				// Written as a negated comparison, so NaN fails the check and throws, as negatives
				// do.
				if (!(value >= 0))
				{
					throw new RuntimeError(ErrorCode.PositiveOrZeroExpected, value);
				}
			}
			strokeWidthValue = value;
		}

		/// <summary>
		/// For each point, the neighbours wrap around (the first point's previous neighbour is the
		/// last point) unless prePoint or nextPoint replaces them. mx,my lies between the midpoints
		/// of the two chords, placed by the ratio of the chord lengths. The incoming control point
		/// tx,ty and the outgoing one nx,ny are the point moved by 0.8 of the offset from m to each
		/// midpoint. For example, with (0,0),(10,0),(20,0) the middle point gets controls at x 6
		/// and 14.
		/// </summary>
		public static void _calculateControlPoints(List<double> xs, List<double> ys, List<List<double>> result, IPoint prePoint = null, IPoint nextPoint = null)
		{
			double x0 = 0, y0 = 0, x1 = 0, y1 = 0, x2 = 0, y2 = 0, tx = 0, ty = 0, a = 0.8;
			var len = Math.Min(xs.Count, ys.Count);
			double pre_x2 = 0.0, pre_y2 = 0.0;
			for (var i = 0; i < len; i++)
			{
				x1 = xs[i];
				y1 = ys[i];
				x0 = xs.get((i + len - 1) % len);
				y0 = ys.get((i + len - 1) % len);
				x2 = xs.get((i + 1) % len);
				y2 = ys.get((i + 1) % len);
				if (i == 0 && prePoint != null)
				{
					x0 = prePoint.x;
					y0 = prePoint.y;
				}
				if (i == len - 1 && nextPoint != null)
				{
					x2 = nextPoint.x;
					y2 = nextPoint.y;
				}

				double x01 = (x1 + x0) / 2, y01 = (y1 + y0) / 2, x12 = (x1 + x2) / 2, y12 = (y1 + y2) / 2;

				var d1 = Math.sqrt(Math.pow(x1 - x0, 2) + Math.pow(y1 - y0, 2));
				var d2 = Math.sqrt(Math.pow(x1 - x2, 2) + Math.pow(y1 - y2, 2));
				var d_a = d1 / (d1 + d2);
				var mx = x01 + (x12 - x01) * d_a;
				var my = y01 + (y12 - y01) * d_a;
				tx = mx + (x1 - mx) + (x01 - mx) * a;
				ty = my + (y1 - my) + (y01 - my) * a;
				var nx = mx + (x1 - mx) + (x12 - mx) * a;
				var ny = my + (y1 - my) + (y12 - my) * a;

				// ratio keeps the two control points on one line through the point while they are
				// clamped. Clamping is skipped when ratio is NaN or zero, because the code divides
				// by it.
				var f = Math.sqrt(Math.pow(x1 - tx, 2) + Math.pow(y1 - ty, 2));
				var g = Math.sqrt(Math.pow(x1 - nx, 2) + Math.pow(y1 - ny, 2));
				var ratio = f / g;

				if (!Functions.isNaN(ratio) && ratio != 0)
				{
					tx = _clamp(tx, x1, x0);
					ty = _clamp(ty, y1, y0);
					nx = x1 + (x1 - tx) / ratio;
					ny = y1 + (y1 - ty) / ratio;
					nx = _clamp(nx, x1, x2);
					ny = _clamp(ny, y1, y2);
					tx = x1 - (nx - x1) * ratio;
					ty = y1 - (ny - y1) * ratio;
				}

				// Entry i-1 holds the previous point's outgoing control and this point's incoming
				// control, so n points give n-1 entries. The wrapped neighbour of the last point
				// changes only its controls; no closing segment is added.
				if (i != 0)
				{
					result.push(new List<double> { pre_x2, pre_y2, tx, ty });
				}

				pre_x2 = nx;
				pre_y2 = ny;
			}
		}

		private static double _clamp(double value, double start, double end)
		{
			// Sorts the bounds first, so callers may pass the two bounds in either order.
			var a0 = Math.Min(start, end);
			var a1 = Math.Max(start, end);
			if (value > a1)
			{
				value = a1;
			}
			else if (value < a0)
			{
				value = a0;
			}
			return value;
		}

		private void _interpolate(List<double> xs, List<double> ys, List<double> resultXs, List<double> resultYs, List<List<double>> segmentsX, List<List<double>> segmentsY, List<List<double>> controlPoints, double step)
		{
			var len = Math.Min(xs.Count, ys.Count) - 1;
			var px0 = new List<double>();
			px0.push(xs[0]);
			var py0 = new List<double>();
			py0.push(ys[0]);
			resultXs.push(xs[0]);
			resultYs.push(ys[0]);
			for (var i = 0; i < len; i++)
			{
				var x0 = xs[i];
				var y0 = ys[i];
				var x3 = xs[i + 1];
				var y3 = ys[i + 1];

				var cx1 = controlPoints[i][0];
				var cy1 = controlPoints[i][1];
				var cx2 = controlPoints[i][2];
				var cy2 = controlPoints[i][3];

				var prex = x0;
				var prey = y0;

				// t is advanced by adding the step each time, so the last value can fall just
				// short of 1. The end point x3 is always added separately afterwards.
				for (var t = step; t < 1; t += step)
				{
					var x = _cubicBezier(t, x0, cx1, cx2, x3);
					var y = _cubicBezier(t, y0, cy1, cy2, y3);
					// A sample that moves less than one unit in both x and y from the last kept
					// sample is dropped.
					if (Math.abs(prex - x) >= 1 || Math.abs(prey - y) >= 1)
					{
						px0.push(x);
						py0.push(y);
						resultXs.push(x);
						resultYs.push(y);
						prex = x;
						prey = y;
					}
				}

				px0.push(x3);
				py0.push(y3);
				// The finished segment is stored, and the next segment's list starts with its end
				// point.
				segmentsX.push(px0);
				segmentsY.push(py0);
				px0 = new List<double>();
				py0 = new List<double>();
				px0.push(x3);
				py0.push(y3);
				resultXs.push(x3);
				resultYs.push(y3);
			}
		}

		private double _cubicBezier(double t, double p0, double p1, double p2, double p3)
		{
			// Bernstein form of a cubic: t = 0 gives p0 and t = 1 gives p3.
			return Math.pow(1 - t, 3) * p0 + 3 * Math.pow(1 - t, 2) * t * p1 + 3 * (1 - t) * Math.pow(t, 2) * p2 + Math.pow(t, 3) * p3;
		}

		private bool _equalsWith(List<List<double>> first, List<List<double>> second, IEqualityComparer<List<double>> comparer)
		{
			// Two null lists count as equal, and one null list does not equal a non-null one.
			// Otherwise the lists must have the same count and match entry by entry under the
			// given comparer.
			if (first == null)
			{
				if (second == null)
				{
					return true;
				}
				return false;
			}
			else if (second == null)
			{
				return false;
			}
			if (first.Count != second.Count)
			{
				return false;
			}
			for (var i = 0; i < first.Count; i++)
			{
				if (!comparer._equalsWith(first[i], second[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
