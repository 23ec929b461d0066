/*
 * Draws a smooth cubic Bezier path through a list of origin points and answers hit, containment
 * and intersection queries for chart interaction. The constructor checks the stroke width, stores
 * the origin points and one four-value control entry per gap, then samples every cubic into a flat
 * polyline and into per-gap sample lists. All geometric queries and the exported points use those
 * samples. Equality and cloning use the origin and control arrays instead. The static
 * control-point builder produces the entries in the same [outX, outY, inX, inY] layout that the
 * sampler reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
using Math = System.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BezierCurveShape : _BaseShape, IPolylineShape, ICubicBezierCurve, IShapePointsAccesser, ISegmentHittestShape, ISegmentedLineShape
    {
        public _BezierCurveShape(
            List<double> originXs, List<double> originYs,
            List<List<double>> controlPoints,
            double? strokeWidth)
        {
            // Validation runs first, so an invalid width throws before any lists are built.
            this._setStrokeLineWidth(strokeWidth);

            _originXs = originXs;
            _originYs = originYs;
            _controlPoints = controlPoints;

            _splitXs = new List<double>();
            _splitYs = new List<double>();

            _segmentXs = new List<List<double>>();
            _segmentYs = new List<List<double>>();

            // The parameter step grows with the point count. With 10 points splitRate is 0.02,
            // giving up to 49 interior samples per gap. From 500 points upward it reaches 1, and
            // only the gap endpoints are kept.
            var splitParamStep = 0.002;
            var splitRate = Math.Min(originXs.Count, originYs.Count) * splitParamStep;

            // Expects at least one origin point, and a control entry with four numbers for each
            // gap i to i+1.
            _splitBezierCurve(_originXs, _originYs, _splitXs, _splitYs, _segmentXs, _segmentYs, _controlPoints, splitRate);
        }

        public List<double> _originXs { get; private set; }
        public List<double> _originYs { get; private set; }
        public List<List<double>> _controlPoints { get; private set; }

        private List<double> _splitXs;
        private List<double> _splitYs;

        private List<List<double>> _segmentXs;
        private List<List<double>> _segmentYs;

        /// <summary>
        /// Returns the sampled polyline, not the origin points.
        /// </summary>
        public List<double> _xs
        {
            get
            {
                return _splitXs;
            }
        }

        public List<double> _ys
        {
            get
            {
                return _splitYs;
            }
        }
        #region IPolylineShape

        /// <summary>
        /// Built lazily from the sampled arrays. It is only filled once, because the sample lists
        /// are produced in the constructor alone.
        /// </summary>
        private List<IPoint> _points;

        /// <summary>
        /// Hands out clones, so callers cannot change the cached points used by intersection tests.
        /// </summary>
        public List<IPoint> points
        {
            get
            {
                return this._getPoints().map(xx => xx.clone());
            }
        }

        public List<IPoint> _getPoints()
        {
            if (this._points == null)
            {
                this._points = this._arrayToPointArray(_splitXs, _splitYs);
            }

            return this._points;
        }

        [Obsolete("The \"IPolylineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
        public double? width
        {
            get
            {
                return strokeWidth;
            }
        }

        private double? _strokeWidth;

        public double? strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
        }

        #endregion

        /// <summary>
        /// Reported as "Polyline", in line with the IPolylineShape data it exposes.
        /// </summary>
        public override string type
        {
            get
            {
                return "Polyline";
            }
        }

        #region 重写_BaseShape方法
        /// <summary>
        /// A stroke hit occurs when the point lies closer to any sampled segment than the padding
        /// derived from the stroke width.
        /// </summary>
        public override bool _containsInStroke(IPoint point)
        {
            for (int i = 0, len = Math.Min(_splitXs.Count, _splitYs.Count); i < len - 1; i++)
            {
                if (_Util.pointToLine(_splitXs.get(i), _ys.get(i), _splitXs.get(i + 1), _splitYs.get(i + 1), point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(strokeWidth))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A point counts as on the curve when it is inside a sampled segment's bounding box and
        /// the slopes from it to both endpoints differ by less than 0.1. For example, segment
        /// (0,0)-(2,2) with point (1,1) gives k1 = 1 and k2 = 1, so k = 0 and the result is true.
        /// </summary>
        public override bool _contains(IPoint point)
        {
            for (int i = 0, len = Math.Min(_splitXs.Count, _splitYs.Count); i < len - 1; i++)
            {
                var x1 = _splitXs.get(i);
                var y1 = _splitYs.get(i);

                var x2 = _splitXs.get(i + 1);
                var y2 = _splitYs.get(i + 1);

                if (point.x < Math.Min(x1, x2) || point.x > Math.Max(x1, x2)
                    || point.y < Math.Min(y1, y2) || point.y > Math.Max(y1, y2))
                {
                    continue;
                }

                var k1 = (y1 - point.y) / (x1 - point.x);
                var k2 = (y2 - point.y) / (x2 - point.x);

                var k = k1 - k2;

                if (k < 1e-1 && k > -1e-1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tests every sampled segment of this curve against every consecutive pair of the other
        /// shape's points. A shape that yields no points never intersects.
        /// </summary>
        public override bool _intersectsWith(IShape other)
        {
            var ps = _ShapeUtil._getShapePoints(other);

            if (ps == null)
            {
                return false;
            }

            var ps1 = this._getPoints();

            for (var i = 0; i < ps1.Count - 1; i++)
            {
                var p1 = ps1.get(i);
                var p2 = ps1.get(i + 1);

                for (var j = 0; j < ps.Count - 1; j++)
                {
                    var p3 = ps.get(j);
                    var p4 = ps.get(j + 1);

                    if (_AlgorithmUtils._isCross(p1, p2, p3, p4))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares stroke width, origin arrays and control entries only. The samples follow from
        /// these through the constructor, so they are not compared.
        /// </summary>
        public override bool equalsWith(IShape other)
        {
            return other != null
&& ((object)this == (object)other
    || (((object)other is _BezierCurveShape)
    && (((object)other as _BezierCurveShape)).strokeWidth == this.strokeWidth

    && _NumberEqualityComparer._numberArrayEqualityComparer._equalsWith(
            (((object)other as _BezierCurveShape))._originXs,
            this._originXs)
    && _NumberEqualityComparer._numberArrayEqualityComparer._equalsWith(
            (((object)other as _BezierCurveShape))._originYs,
            this._originYs)

    && this._arrayEqualsPointArray(
        (((object)other as _BezierCurveShape))._controlPoints, this._controlPoints,
        _NumberEqualityComparer._numberArrayEqualityComparer)));
        }

        /// <summary>
        /// Rebuilding through the constructor recomputes the sampled data for the copied inputs.
        /// </summary>
        public override IShape clone()
        {
            var controlPoints = new List<List<double>>();

            for (var i = 0; i < _controlPoints.Count; i++)
            {
                controlPoints.push(_controlPoints.get(i).slice());
            }

            // The clone copies the origin and control arrays, and carries the stroke width over.
            return new _BezierCurveShape(this._originXs.slice(), this._originYs.slice(), controlPoints, this._strokeWidth);
        }

        /// <summary>
        /// Answers with this object for the five interface names it implements, and defers every
        /// other name to the base shape.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            return ((name == "ISegmentedLineShape") || (name == "IShapePointsAccesser") || (name == "ICubicBezierCurve") || (name == "IPolylineShape") || (name == "ISegmentHittestShape"))
              ? (IQueryInterface)this : base.queryInterface(name);
        }

        #endregion


        /// <summary>
        /// Counts the per-gap sample lists, which is one less than the number of origin points.
        /// </summary>
        public double _segmentLength
        {
            get
            {
                return Math.Min(this._segmentXs.Count, this._segmentYs.Count);
            }
        }


        /// <summary>
        /// Returns the index of the first gap whose samples pass within the hit padding, or -1.
        /// That index also selects origin gap i to i+1 and control entry i.
        /// </summary>
        public double _hittest(IPoint point)
        {
            for (var i = 0; i < _segmentLength; i++)
            {
                var xs = this._segmentXs.get(i);
                var ys = this._segmentYs.get(i);

                for (var j = 0; j < Math.Min(xs.Count, ys.Count) - 1; j++)
                {
                    if (_Util.pointToLine(xs.get(j), ys.get(j), xs.get(j + 1), ys.get(j + 1), point.x, point.y)
                        < _ShapeUtil._getAppropriateHitestPaddingBy(strokeWidth))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Two curves connect when this curve's last origin point exactly equals the other's first,
        /// or the other's last equals this one's first. Any other shape type never connects.
        /// </summary>
        public bool _isConnect(ISegmentHittestShape shape)
        {
            if (!((object)shape is _BezierCurveShape))
            {
                return false;
            }

            var other = (object)shape as _BezierCurveShape;

            if (this._originXs.get(this._originXs.Count - 1) == other._originXs.get(0)
                && this._originYs.get(this._originYs.Count - 1) == other._originYs.get(0))
            {
                return true;
            }

            if (other._originXs.get(other._originXs.Count - 1) != this._originXs.get(0)
                || other._originYs.get(other._originYs.Count - 1) != this._originYs.get(0))
            {
                return false;
            }

            return true;
        }

        public List<List<double>> _getSegmentXs()
        {
            return this._segmentXs;
        }

        public List<List<double>> _getSegmentYs()
        {
            return this._segmentYs;
        }

        /// <summary>
        /// Each point gets an incoming and an outgoing control point. An entry pairing the previous
        /// point's outgoing control with the current incoming one is appended from i = 1 on, so n
        /// points yield n - 1 entries. The factor t scales how far the controls reach toward the
        /// neighbours.
        /// </summary>
        public static void _calculateControlPoints(
            List<double> xs, List<double> ys,
            List<List<double>> result, IPoint prePoint = null, IPoint nextPoint = null)
        {
            var t = 0.8;

            var length = Math.Min(xs.Count, ys.Count);

            var preControlX = 0.0;
            var preControlY = 0.0;

            for (var i = 0; i < length; i++)
            {
                var curX = xs.get(i);
                var curY = ys.get(i);

                // Neighbours wrap around at the ends: point 0 uses the last point as its
                // predecessor unless prePoint is given, and the last point uses point 0 unless
                // nextPoint is given.
                var preX = xs.get((i + length - 1) % length);
                var preY = ys.get((i + length - 1) % length);

                var nextX = xs.get((i + 1) % length);
                var nextY = ys.get((i + 1) % length);

                if (i == 0 && prePoint != null)
                {
                    preX = prePoint.x;
                    preY = prePoint.y;
                }

                if (i == length - 1 && nextPoint != null)
                {
                    nextX = nextPoint.x;
                    nextY = nextPoint.y;
                }

                var midPreX = (curX + preX) / 2;
                var midPreY = (curY + preY) / 2;

                var midNextX = (curX + nextX) / 2;
                var midNextY = (curY + nextY) / 2;

                var preLength = Math.Sqrt(Math.Pow(curX - preX, 2) + Math.Pow(curY - preY, 2));
                var nextLength = Math.Sqrt(Math.Pow(curX - nextX, 2) + Math.Pow(curY - nextY, 2));

                // The split point divides the line between the two midpoints in proportion to the
                // neighbour distances. With cur (0,0), pre (-2,0) and next (4,0), the midpoints
                // are (-1,0) and (2,0) and the ratio is 2/6, so the split point is (0,0).
                var ratio = preLength / (preLength + nextLength);

                var splitX = midPreX + (midNextX - midPreX) * ratio;
                var splitY = midPreY + (midNextY - midPreY) * ratio;

                // The midpoint line is shifted so the split point lands on cur, then scaled by t.
                // Continuing the example, the incoming control is -0.8 and the outgoing control is
                // 1.6.
                var controlInX = splitX + (curX - splitX) + (midPreX - splitX) * t;
                var controlInY = splitY + (curY - splitY) + (midPreY - splitY) * t;

                var controlOutX = splitX + (curX - splitX) + (midNextX - splitX) * t;
                var controlOutY = splitY + (curY - splitY) + (midNextY - splitY) * t;

                var inLength = Math.Sqrt(Math.Pow(curX - controlInX, 2) + Math.Pow(curY - controlInY, 2));
                var outLength = Math.Sqrt(Math.Pow(curX - controlOutX, 2) + Math.Pow(curY - controlOutY, 2));

                // This ratio of control lengths keeps both controls on one line through cur. It is
                // NaN when both lengths are 0 and 0 when the incoming length is 0; in those cases
                // the clamping below is skipped.
                var rate = inLength / outLength;

                // The incoming control is clamped to the box spanned by cur and pre, then mirrored
                // through cur scaled by rate and clamped to the box of cur and next. The incoming
                // control is then recomputed from the clamped outgoing one, so the pair stays
                // collinear with cur. In the example, rate 0.5 gives out = 1.6, which lies inside
                // [0,4], and in = -0.8.
                if (!double.IsNaN(rate) && rate != 0)
                {
                    controlInX = _getNumberInsideArea(controlInX, curX, preX);
                    controlInY = _getNumberInsideArea(controlInY, curY, preY);

                    controlOutX = curX + (curX - controlInX) / rate;
                    controlOutY = curY + (curY - controlInY) / rate;

                    controlOutX = _getNumberInsideArea(controlOutX, curX, nextX);
                    controlOutY = _getNumberInsideArea(controlOutY, curY, nextY);

                    controlInX = curX - (controlOutX - curX) * rate;
                    controlInY = curY - (controlOutY - curY) * rate;
                }

                // Point 0 has no previous gap, so only its outgoing control is carried forward.
                if (i != 0)
                {
                    result.push(new List<double> { preControlX, preControlY, controlInX, controlInY });
                }

                preControlX = controlOutX;
                preControlY = controlOutY;
            }
        }

        /// <summary>
        /// Clamps value into the closed range between the two bounds, in whichever order they are
        /// given.
        /// </summary>
        static double _getNumberInsideArea(double value, double bound1, double bound2)
        {
            var lower = Math.Min(bound1, bound2);
            var higher = Math.Max(bound1, bound2);

            if (value < lower)
            {
                value = lower;
            }

            if (value > higher)
            {
                value = higher;
            }

            return value;
        }

        void _setStrokeLineWidth(double? value)
        {
            // Null is allowed. NaN fails the >= 0 test and throws along with negative values.
            if (value.HasValue && !(value >= 0))
            {
                throw new RuntimeError(ErrorCode.PositiveOrZeroExpected, new object[] { value });
            }

            this._strokeWidth = value;
        }

        /// <summary>
        /// For each gap, the cubic is evaluated at parameter steps, and a sample is kept only when
        /// it moves at least 1 unit on either axis from the last kept point. Each gap's list starts
        /// and ends at its origin points, so neighbouring lists share the joining point. The flat
        /// result lists hold the same points in order.
        /// </summary>
        void _splitBezierCurve(
            List<double> originXs, List<double> originYs,
            List<double> resultXs, List<double> resultYs,
            List<List<double>> segXs, List<List<double>> segYs,
            List<List<double>> controlPoints,
            double splitRate)
        {
            var count = Math.Min(originXs.Count, originYs.Count) - 1;

            var segX = new List<double>();
            var segY = new List<double>();

            segX.push(originXs.get(0));
            segY.push(originYs.get(0));

            resultXs.push(originXs.get(0));
            resultYs.push(originYs.get(0));

            for (var i = 0; i < count; i++)
            {
                var xAt0 = originXs.get(i);
                var yAt0 = originYs.get(i);

                var xAt1 = originXs.get(i + 1);
                var yAt1 = originYs.get(i + 1);

                var controlPoint0 = controlPoints.get(i).get(0);
                var controlPoint1 = controlPoints.get(i).get(1);
                var controlPoint2 = controlPoints.get(i).get(2);
                var controlPoint3 = controlPoints.get(i).get(3);

                var lastX = xAt0;
                var lastY = yAt0;

                // Parameters 0 and 1 are excluded because the gap endpoints are pushed explicitly.
                for (var param = splitRate; param < 1; param += splitRate)
                {
                    var x1 = _getNumberInSameWay(param, xAt0, controlPoint0, controlPoint2, xAt1);
                    var y1 = _getNumberInSameWay(param, yAt0, controlPoint1, controlPoint3, yAt1);

                    // This thins dense samples. If steps advance about 0.4 units, roughly every
                    // third sample is kept.
                    if (Math.Abs(lastX - x1) >= 1 || Math.Abs(lastY - y1) >= 1)
                    {
                        segX.push(x1);
                        segY.push(y1);

                        resultXs.push(x1);
                        resultYs.push(y1);

                        lastX = x1;
                        lastY = y1;
                    }
                }

                segX.push(xAt1);
                segY.push(yAt1);

                segXs.push(segX);
                segYs.push(segY);

                segX = new List<double>();
                segY = new List<double>();

                segX.push(xAt1);
                segY.push(yAt1);

                resultXs.push(xAt1);
                resultYs.push(yAt1);
            }
        }

        /// <summary>
        /// Evaluates one coordinate of the cubic Bernstein form. At t = 0.5 it gives (p0 + 3·p1 +
        /// 3·p2 + p3) / 8.
        /// </summary>
        static double _getNumberInSameWay(
            double t,
            double p0,
            double p1,
            double p2,
            double p3)
        {
            return Math.Pow(1 - t, 3) * p0
                + 3 * Math.Pow(1 - t, 2) * t * p1
                + 3 * (1 - t) * Math.Pow(t, 2) * p2
                + Math.Pow(t, 3) * p3;
        }

        /// <summary>
        /// Pairs coordinates up to the shorter of the two lists.
        /// </summary>
        List<IPoint> _arrayToPointArray(List<double> xs, List<double> ys)
        {
            var result = new List<IPoint>();

            var length = (int)Math.Min(xs.Count, ys.Count);

            for (var i = 0; i < length; i++)
            {
                result.push(new Point(xs.get(i), ys.get(i)));
            }

            return result;
        }


        /// <summary>
        /// Two null lists are equal and a single null is unequal. Otherwise the lists must match in
        /// count and in every element under the comparer.
        /// </summary>
        bool _arrayEqualsPointArray(List<List<double>> first, List<List<double>> second, IEqualityComparer<List<double>> equalityComparer)
        {
            if (first == null && second == null)
            {
                return true;
            }

            if (first == null)
            {
                return false;
            }

            if (second == null)
            {
                return false;
            }

            if (first.Count != second.Count)
            {
                return false;
            }

            for (var i = 0; i < first.Count; i++)
            {
                if (!equalityComparer._equalsWith(first.get(i), second.get(i)))
                {
                    return false;
                }
            }

            return true;
        }


    }
}
