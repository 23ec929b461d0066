/*
 * Turns a series of origin points into a smooth chart curve and answers hit tests against it. The
 * caller supplies four lists a to d holding each segment's cubic coefficients, in the layout the
 * static _calculateCoefficients fills. The constructor samples that cubic into one dense polyline
 * and into per-segment point lists. Stroke and containment tests, intersection, segment hit tests
 * and point access all work on those sampled lists rather than on the curve formula, while
 * equality and cloning use the origin points and coefficients.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SplineCurveShape : _BaseShape, IPolylineShape, IShapePointsAccesser, ISplineCurve, IPolyline, ISegmentHittestShape, ISegmentedLineShape
	{
		private double? strokeWidthValue;
		private List<double> originXsValue;
		private List<double> originYsValue;
		private List<IPoint> firstControlPointsValue;
		private List<IPoint> secondControlPointsValue;
		private List<IPoint> thirdControlPointsValue;
		private List<IPoint> fourthControlPointsValue;
		/// <summary>
		/// The lists are stored as given, without copying; the sampled curve is computed once here
		/// from them and is not rebuilt afterwards.
		/// </summary>
		public _SplineCurveShape(List<double> originXs, List<double> originYs, List<IPoint> a, List<IPoint> b, List<IPoint> c, List<IPoint> d, double? strokeWidth = null)
		{
			SetStrokeWidth(strokeWidth);
			this._originXs = originXs;
			this._originYs = originYs;
			this._firstControlPoints = a;
			this._secondControlPoints = b;
			this._thirdControlPoints = c;
			this._fourthControlPoints = d;
			this.interpolatedXs = new List<double>();
			this.interpolatedYs = new List<double>();
			this.segmentXs = new List<List<double>>();
			this.segmentYs = new List<List<double>>();
			CalculateInterpolatedPoints(originXs, originYs, this.interpolatedXs, this.interpolatedYs, this.segmentXs, this.segmentYs, a, b, c, d);
		}
		private List<double> interpolatedXs;
		private List<double> interpolatedYs;
		/// <summary>
		/// One list per origin segment: segment i starts at origin point i, or at the first spline
		/// point for segment 0, and ends at origin point i + 1, so neighbouring segments share an
		/// endpoint.
		/// </summary>
		private List<List<double>> segmentXs;
		private List<List<double>> segmentYs;
		/// <summary>
		/// Lazily built cache of the dense polyline as point objects; it is filled on the first
		/// _getPoints call and never rebuilt.
		/// </summary>
		private List<IPoint> densePoints = null;
		public List<double> _originXs { get { return this.originXsValue; } private set { this.originXsValue = value; } }
		public List<double> _originYs { get { return this.originYsValue; } private set { this.originYsValue = value; } }

		public List<IPoint> _firstControlPoints { get { return this.firstControlPointsValue; } private set { this.firstControlPointsValue = value; } }
		public List<IPoint> _secondControlPoints { get { return this.secondControlPointsValue; } private set { this.secondControlPointsValue = value; } }
		public List<IPoint> _thirdControlPoints { get { return this.thirdControlPointsValue; } private set { this.thirdControlPointsValue = value; } }
		public List<IPoint> _fourthControlPoints { get { return this.fourthControlPointsValue; } private set { this.fourthControlPointsValue = value; } }
		public List<double> InterpolatedXs { get { return this.interpolatedXs; } }
		public List<double> InterpolatedYs { get { return this.interpolatedYs; } }
		/// <summary>
		/// Each point is cloned, so callers cannot alter the cached dense points.
		/// </summary>
		public List<IPoint> points { get { return this._getPoints().map(point => point.clone()); } }

		//IPolylineShape
		[System.Obsolete("The \"IPolylineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
		public double? width { get { return this.strokeWidth; } }
		public double? strokeWidth { get { return this.strokeWidthValue; } }
		public List<IPoint> _getPoints()
		{
			if (this.densePoints == null)
			{
				this.densePoints = ToPoints(this.interpolatedXs, this.interpolatedYs);
			}
			return this.densePoints;
		}

		//IShape
		public override string type { get { return "Polyline"; } }
		public override bool _containsInStroke(IPoint point)
		{
			// A point is on the stroke when its distance to any consecutive pair of sampled points
			// is under the padding derived from strokeWidth; a single sampled point gives no pairs
			// and so returns false.
			double count = Math.Min(this.interpolatedXs.Count, this.interpolatedYs.Count);
			for (int i = 0; i < count - 1; i++)
			{
				if (_Util.pointToLine(this.interpolatedXs.get(i), this.InterpolatedYs.get(i), this.interpolatedXs.get(i + 1), this.interpolatedYs.get(i + 1), point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth))
				{
					return true;
				}
			}
			return false;
		}
		public override bool _contains(IPoint point)
		{
			double count = Math.Min(this.interpolatedXs.Count, this.interpolatedYs.Count);
			for (int i = 0; i < count - 1; i++)
			{
				double p0x = this.interpolatedXs.get(i), p0y = this.interpolatedYs.get(i), p1x = this.interpolatedXs.get(i + 1), p1y = this.interpolatedYs.get(i + 1);
				// Quick reject: only sampled segments whose bounding box holds the point are
				// examined further.
				if (!(point.x >= Math.Min(p0x, p1x) && point.x <= Math.Max(p0x, p1x) && point.y >= Math.Min(p0y, p1y) && point.y <= Math.Max(p0y, p1y))) continue;
				// Collinearity test via slopes from the query point to both ends. For the segment
				// (0,0)-(10,10) and point (5,5) both slopes are 1, so the difference is 0 and the
				// test matches. For (5,6) they are 1.2 and 0.8, a difference of 0.4, so it fails.
				double p0Slope = (p0y - point.y) / (p0x - point.x), p1Slope = (p1y - point.y) / (p1x - point.x), distance = p0Slope - p1Slope;
				if (distance < 0.1 && distance > -0.1)
				{
					return true;
				}
			}
			return false;
		}
		public override bool _intersectsWith(IShape other)
		{
			// Without points for the other shape there is nothing to cross, so the answer is
			// false.
			List<IPoint> points = _ShapeUtil._getShapePoints(other);
			if (points == null) return false;
			List<IPoint> densePoints = this._getPoints();
			// Every dense segment is tested against every segment of the other shape, and the
			// first crossing returns true.
			for (int i = 0; i < densePoints.Count - 1; i++)
			{
				IPoint point0 = densePoints.get(i), point1 = densePoints.get(i + 1);
				for (int j = 0; j < points.Count - 1; j++)
				{
					IPoint anotherPoint0 = points.get(j), anotherPoint1 = points.get(j + 1);
					if (_AlgorithmUtils._isCross(point0, point1, anotherPoint0, anotherPoint1))
					{
						return true;
					}
				}
			}
			return false;
		}
		public override bool equalsWith(IShape other)
		{
			var numberArrayEqualityComparer = _NumberEqualityComparer._numberArrayEqualityComparer;
			var pointArrayEqualityComparer = _PointEqualityComparer._pointArrayEqualityComparer;
			if (other == null) return false;
			if ((object)this == (object)other) return true;
			if (!(other is _SplineCurveShape)) return false;
			// Only the inputs are compared; the interpolated and segment lists are derived from
			// them, so they are not checked.
			return ((_SplineCurveShape)other).strokeWidth == this.strokeWidth
				&& numberArrayEqualityComparer._equalsWith(((_SplineCurveShape)other)._originXs, this._originXs)
				&& numberArrayEqualityComparer._equalsWith(((_SplineCurveShape)other)._originYs, this._originYs)
				&& pointArrayEqualityComparer._equalsWith(((_SplineCurveShape)other)._firstControlPoints, this._firstControlPoints)
				&& pointArrayEqualityComparer._equalsWith(((_SplineCurveShape)other)._secondControlPoints, this._secondControlPoints)
				&& pointArrayEqualityComparer._equalsWith(((_SplineCurveShape)other)._thirdControlPoints, this._thirdControlPoints)
				&& pointArrayEqualityComparer._equalsWith(((_SplineCurveShape)other)._fourthControlPoints, this._fourthControlPoints);
		}
		public override IShape clone()
		{
			// Origin values and coefficient points are copied, and the constructor samples the
			// curve afresh for the copy.
			return new _SplineCurveShape(this._originXs.slice(), this._originYs.slice(), this._firstControlPoints.map(point => point.clone()), this._secondControlPoints.map(point => point.clone()), this._thirdControlPoints.map(point => point.clone()), this._fourthControlPoints.map(point => point.clone()), this.strokeWidth);
		}
		public override IQueryInterface queryInterface(string name)
		{
			// These five interface names resolve to this instance; any other name is left to the
			// base class.
			switch (name)
			{
				case "IShapePointsAccesser":
				case "ISplineCurve":
				case "IPolylineShape":
				case "ISegmentHittestShape":
				case "ISegmentedLineShape":
					return this;
			}
			return base.queryInterface(name);
		}

		//ISegmentedLineShape
		public double _segmentLength
		{
			// The number of per-segment point lists, equal to one less than the number of origin
			// points, or 1 when the origin points are kept as a single straight segment.
			get { return Math.Min(this.segmentXs.Count, this.segmentYs.Count); }
		}
		/// <summary>
		/// Returns the index of the first segment whose sampled polyline lies within the stroke
		/// padding of the point, or -1 if none does; segments are scanned in order, so the lowest
		/// index wins.
		/// </summary>
		public double _hittest(IPoint point)
		{
			double segmentLength = this._segmentLength;
			int index = 0;
			while (index < segmentLength)
			{
				List<double> xs = this.segmentXs.get(index), ys = this.segmentYs.get(index);
				for (int i = 0; i < Math.Min(xs.Count, ys.Count) - 1; i++)
				{
					if (_Util.pointToLine(xs.get(i), ys.get(i), xs.get(i + 1), ys.get(i + 1), point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth)) return index;
				}
				index++;
			}
			return -1;
		}
		public bool _isConnect(ISegmentHittestShape shape)
		{
			if (!(shape is _SplineCurveShape)) return false;
			// Connected when this curve's last origin point exactly equals the other's first, or
			// the other's last equals this one's first; the values are compared with plain
			// equality, with no tolerance.
			if (this._originXs.get(this._originXs.Count - 1) == ((_SplineCurveShape)shape)._originXs.get(0) && this._originYs.get(this._originYs.Count - 1) == ((_SplineCurveShape)shape)._originYs.get(0)) return true;
			if (((_SplineCurveShape)shape)._originXs.get(((_SplineCurveShape)shape)._originXs.Count - 1) == this._originXs.get(0) && ((_SplineCurveShape)shape)._originYs.get(((_SplineCurveShape)shape)._originYs.Count - 1) == this._originYs.get(0)) return true;
			return false;
		}
		public List<List<double>> _getSegmentXs() { return this.segmentXs; }
		public List<List<double>> _getSegmentYs() { return this.segmentYs; }

		//IPoly*
		private void SetStrokeWidth(double? strokeWidth)
		{
			// The negated comparison also rejects NaN, since NaN >= 0 is false; null is accepted.
			if (strokeWidth.HasValue && !(strokeWidth.Value >= 0d))
			{
				throw new RuntimeError(ErrorCode.PositiveOrZeroExpected, new object[] { strokeWidth });
			}
			this.strokeWidthValue = strokeWidth;
		}
		public static void _calculateCoefficients(List<double> originXs, List<double> originYs, List<IPoint> a, List<IPoint> b, List<IPoint> c, List<IPoint> d, IPoint prePoint = null, IPoint nextPoint = null)
		{
			// Catmull-Rom basis matrix: row k gives the weights that the four neighbouring points
			// get in the k-th cubic coefficient, from the t³ term down to the constant.
			List<List<double>> coefficientArray = new List<List<double>>
			{
				new List<double> { -0.5, 1.5, -1.5, 0.5 },
				new List<double> { 1d, -2.5, 2d, -0.5 },
				new List<double> { -0.5, 0d, 0.5, 0d },
				new List<double> { 0d, 1d, 0d, 0d }
			};
			int count = (int)Math.Min(originXs.Count, originYs.Count);
			// With fewer than two points there is no segment, and with exactly two and no outside
			// neighbours nothing is pushed, which lets the constructor fall back to the straight
			// line.
			if (count < 2) return;
			if (count == 2 && prePoint == null && nextPoint == null) return;
			for (int index = 0; index < count - 1; index++)
			{
				IPoint p0 = new Point(0d, 0d), p1 = new Point(0d, 0d), pre = new Point(0d, 0d), pas = new Point(0d, 0d);
				// By argument position, p0 receives the point before the segment, p1 its start,
				// pre its end and pas the point after.
				GetSegmentPoints(index, originXs, originYs, prePoint, nextPoint, p0, p1, pre, pas);
				IPoint coefficientPoint0 = new Point(0d, 0d), coefficientPoint1 = new Point(0d, 0d), coefficientPre = new Point(0d, 0d), coefficientPas = new Point(0d, 0d);
				// Example for the t³ term with points 0, 10, 20, 30: -0.5·0 + 1.5·10 - 1.5·20 +
				// 0.5·30 = 0, as for evenly spaced values.
				coefficientPoint0.x = p0.x * coefficientArray[0].get(0) + p1.x * coefficientArray[0].get(1) + pre.x * coefficientArray[0].get(2) + pas.x * coefficientArray[0].get(3);
				coefficientPoint1.x = p0.x * coefficientArray[1].get(0) + p1.x * coefficientArray[1].get(1) + pre.x * coefficientArray[1].get(2) + pas.x * coefficientArray[1].get(3);
				coefficientPre.x = p0.x * coefficientArray[2].get(0) + p1.x * coefficientArray[2].get(1) + pre.x * coefficientArray[2].get(2) + pas.x * coefficientArray[2].get(3);
				coefficientPas.x = p0.x * coefficientArray[3].get(0) + p1.x * coefficientArray[3].get(1) + pre.x * coefficientArray[3].get(2) + pas.x * coefficientArray[3].get(3);
				coefficientPoint0.y = p0.y * coefficientArray[0].get(0) + p1.y * coefficientArray[0].get(1) + pre.y * coefficientArray[0].get(2) + pas.y * coefficientArray[0].get(3);
				coefficientPoint1.y = p0.y * coefficientArray[1].get(0) + p1.y * coefficientArray[1].get(1) + pre.y * coefficientArray[1].get(2) + pas.y * coefficientArray[1].get(3);
				coefficientPre.y = p0.y * coefficientArray[2].get(0) + p1.y * coefficientArray[2].get(1) + pre.y * coefficientArray[2].get(2) + pas.y * coefficientArray[2].get(3);
				coefficientPas.y = p0.y * coefficientArray[3].get(0) + p1.y * coefficientArray[3].get(1) + pre.y * coefficientArray[3].get(2) + pas.y * coefficientArray[3].get(3);
				// One coefficient set is appended per segment, so each list grows by count - 1
				// entries; the lists are appended to, not cleared.
				a.push(coefficientPoint0);
				b.push(coefficientPoint1);
				c.push(coefficientPre);
				d.push(coefficientPas);
			}
		}
		private static void GetSegmentPoints(int index, List<double> xs, List<double> ys, IPoint prePoint, IPoint nextPoint, IPoint previous, IPoint current, IPoint next, IPoint afterNext)
		{
			int itemSize = (int)Math.Min(xs.Count, ys.Count);
			// At the first segment the start point doubles as its own predecessor, unless prePoint
			// supplies one.
			previous.x = index == 0 ? xs.get(index) : xs.get(index - 1);
			previous.y = index == 0 ? ys.get(index) : ys.get(index - 1);
			current.x = xs.get(index);
			current.y = ys.get(index);
			next.x = xs.get(index + 1);
			next.y = ys.get(index + 1);
			// At the last segment (index == itemSize - 2) the end point doubles as its own
			// successor, unless nextPoint supplies one.
			afterNext.x = index == itemSize - 2 ? xs.get(index + 1) : xs.get(index + 2);
			afterNext.y = index == itemSize - 2 ? ys.get(index + 1) : ys.get(index + 2);
			if (index == 0 && prePoint != null)
			{
				previous.x = prePoint.x;
				previous.y = prePoint.y;
			}
			if (index == itemSize - 2 && nextPoint != null)
			{
				afterNext.x = nextPoint.x;
				afterNext.y = nextPoint.y;
			}
		}
		private void CalculateInterpolatedPoints(List<double> xs, List<double> ys, List<double> resultXs, List<double> resultYs, List<List<double>> resultSegmentXs, List<List<double>> resultSegmentYs, List<IPoint> a, List<IPoint> b, List<IPoint> c, List<IPoint> d)
		{
			double unit = 0.002, xSubUnit = 1d, ySubUnit = 1d;
			resultXs.setLength(0);
			resultYs.setLength(0);
			int size = (int)Math.Min(xs.Count, ys.Count);
			// Two or fewer points with no coefficients are drawn straight: the origin coordinates
			// become the interpolated points, and the origin lists themselves become the only
			// segment.
			if (size <= 2 && a.Count == 0 && b.Count == 0 && c.Count == 0 && d.Count == 0)
			{
				resultXs.push(xs.toArray());
				resultYs.push(ys.toArray());
				resultSegmentXs.push(xs);
				resultSegmentYs.push(ys);
				return;
			}
			// At position 0 the cubic reduces to the constant term, the first segment's start
			// point.
			IPoint prePoint = GetSplinePoint(0d, size, a, b, c, d);
			List<double> xSub = new List<double> { prePoint.x }, ySub = new List<double> { prePoint.y };
			resultXs.push(prePoint.x);
			resultYs.push(prePoint.y);
			// The step grows with the point count, so the whole curve gets roughly 500 samples.
			// Example: 10 points give a step of 0.02 and 49 samples per segment, while 500 or more
			// points give a step of at least 1, take no samples, and keep only the origin points.
			double step = size * unit, xThreshold = 3d * xSubUnit, yThreshold = 3d * ySubUnit;
			IPoint itemValue = null;
			for (int index = 0; index < size - 1; index++)
			{
				for (double stageValue = step; stageValue < 1d; stageValue += step)
				{
					itemValue = GetSplinePoint(stageValue + index, size, a, b, c, d);
					// A sample is kept only if it has moved at least 3 units in x or y from the
					// last kept sample; prePoint is not reset to the origin point appended at each
					// segment end.
					if (Math.abs(prePoint.x - itemValue.x) >= xThreshold || Math.abs(prePoint.y - itemValue.y) >= yThreshold)
					{
						xSub.push(itemValue.x);
						ySub.push(itemValue.y);
						resultXs.push(itemValue.x);
						resultYs.push(itemValue.y);
						prePoint = itemValue;
					}
				}
				// Each segment is closed with its origin end point and then restarted from that
				// point, so hit tests see exact data points at the joins.
				xSub.push(xs.get(index + 1));
				ySub.push(ys.get(index + 1));
				resultSegmentXs.push(xSub);
				resultSegmentYs.push(ySub);
				xSub = new List<double> { xs.get(index + 1) };
				ySub = new List<double> { ys.get(index + 1) };
				resultXs.push(xs.get(index + 1));
				resultYs.push(ys.get(index + 1));
			}
		}
		private IPoint GetSplinePoint(double position, int size, List<IPoint> first, List<IPoint> second, List<IPoint> third, List<IPoint> fourth)
		{
			// The integer part of the position picks the segment and is clamped to 0 to size - 2;
			// the remainder is the parameter t within it. Position size - 1 therefore selects the
			// last segment with t = 1.
			double stageValue = Math.floor(position);
			if (stageValue < 0d)
			{
				stageValue = 0d;
			}
			if (stageValue > size - 2)
			{
				stageValue = size - 2;
			}
			double subV = position - stageValue;
			// Horner form of a·t³ + b·t² + c·t + d, so t = 0 yields the d term.
			double cX = ((first.get(stageValue).x * subV + second.get(stageValue).x) * subV + third.get(stageValue).x) * subV + fourth.get(stageValue).x;
			double cY = ((first.get(stageValue).y * subV + second.get(stageValue).y) * subV + third.get(stageValue).y) * subV + fourth.get(stageValue).y;
			return new Point(cX, cY);
		}
		private List<IPoint> ToPoints(List<double> xs, List<double> ys)
		{
			List<IPoint> points = new List<IPoint>();
			int count = (int)Math.Min(xs.Count, ys.Count);
			// Points are paired up to the shorter list, so extra coordinates in the longer one are
			// ignored.
			for (int index = 0; index < count; index++)
			{
				points.push(new Point(xs.get(index), ys.get(index)));
			}
			return points;
		}
	}
}
