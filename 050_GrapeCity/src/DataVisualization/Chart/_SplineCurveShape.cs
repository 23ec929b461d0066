/*
 * Draws a smooth curve through a series of origin points as a cubic spline, and samples it into a
 * polyline for drawing and hit testing. The static _calculateCoefficients turns the origin points
 * into four coefficient lists with one entry per span, using a Catmull-Rom basis matrix. The
 * constructor takes those lists and calls buildSegments, which evaluates each span through
 * interpolate and keeps only samples that moved far enough. The result is stored twice: as one
 * flat polyline (lineXs/lineYs, exposed through _xs, _ys and the cached points) and as one list
 * per span (segmentXs/segmentYs). Stroke and area tests walk the flat polyline, while _hittest
 * walks the per-span lists to report which span was hit.
 */
using ArrayExtension = GrapeCity.DataVisualization.TypeScript.ArrayExtension;
using Math = GrapeCity.DataVisualization.TypeScript.Math;
using GrapeCity.DataVisualization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// All sampled data is built in the constructor and the private setters are only written there,
    /// which is why _getPoints can cache its result without ever rebuilding it.
    /// </summary>
    public class _SplineCurveShape : _BaseShape, IPolylineShape, IShapePointsAccesser, ISplineCurve, IPolyline, ISegmentHittestShape, ISegmentedLineShape {
        /// <summary>
        /// Flat sampled polyline: the kept interpolated samples and every origin point, in order
        /// along the curve.
        /// </summary>
        List<double> lineXs;
        List<double> lineYs;
        /// <summary>
        /// One list per span between consecutive origin points; each list ends at the next origin
        /// point and the following list starts with that same point, so neighbouring spans share an
        /// endpoint.
        /// </summary>
        List<List<double>> segmentXs;
        List<List<double>> segmentYs;

        /// <summary>
        /// The coefficient lists are only read here, not computed, so they must already hold one
        /// entry per span for these origin points, as _calculateCoefficients produces. Two origin
        /// points with all four lists empty give a straight segment. The stroke width is checked
        /// first, so an invalid value throws before any sampling work.
        /// </summary>
        public _SplineCurveShape(List<double> originXs, List<double> originYs, List<IPoint> a, List<IPoint> b, List<IPoint> c, List<IPoint> d, double? strokeWidth) : base() {
            this.setStrokeWidth(strokeWidth);
            this._originXs = originXs;
            this._originYs = originYs;
            this._a = a;
            this._b = b;
            this._c = c;
            this._d = d;
            this.lineXs = new List<double>();
            this.lineYs = new List<double>();
            this.segmentXs = new List<List<double>>();
            this.segmentYs = new List<List<double>>();
            this.buildSegments(originXs, originYs, this.lineXs, this.lineYs, this.segmentXs, this.segmentYs, a, b, c, d);
        }

        List<double> originXsValue;

        public List<double> _originXs {
            get => this.originXsValue;
            private set => this.originXsValue = value;
        }

        List<double> originYsValue;

        public List<double> _originYs {
            get => this.originYsValue;
            private set => this.originYsValue = value;
        }

        List<IPoint> aValue;

        /// <summary>
        /// Cubic coefficients per span; with _b, _c and _d it gives the point a*u^3 + b*u^2 + c*u +
        /// d for u from 0 to 1, as evaluated in interpolate.
        /// </summary>
        public List<IPoint> _a {
            get => this.aValue;
            private set => this.aValue = value;
        }

        List<IPoint> bValue;

        public List<IPoint> _b {
            get => this.bValue;
            private set => this.bValue = value;
        }

        List<IPoint> cValue;

        public List<IPoint> _c {
            get => this.cValue;
            private set => this.cValue = value;
        }

        List<IPoint> dValue;

        public List<IPoint> _d {
            get => this.dValue;
            private set => this.dValue = value;
        }
        public List<double> _xs => this.lineXs;
        public List<double> _ys => this.lineYs;
        /// <summary>
        /// Returns clones so that callers cannot change the cached points that _intersectsWith
        /// reads.
        /// </summary>
        public List<IPoint> points => ArrayExtension.map(this._getPoints(), a => a.clone());

        double? strokeWidthValue;

        [Obsolete(@"The ""IPolylineShape.width"" has been deprecated; please use ""strokeWidth"" instead.")]
        public double? width => this.strokeWidth;

        public double? strokeWidth => this.strokeWidthValue;

        /// <summary>
        /// Built lazily from lineXs/lineYs on first request and then kept.
        /// </summary>
        List<IPoint> cachedPoints;

        public List<IPoint> _getPoints() {
            if (this.cachedPoints == null) {
                this.cachedPoints = this.toPoints(this.lineXs, this.lineYs);
            }
            return this.cachedPoints;
        }

        public override string type => "Polyline";

        /// <summary>
        /// A hit when the point lies closer to any piece of the sampled polyline than the padding
        /// derived from the stroke width.
        /// </summary>
        public override bool _containsInStroke(IPoint point) {
            var xs = this.lineXs;
            var ys = this._ys;
            var l = Math.a(this.lineXs.Count, this.lineYs.Count);
            for (var i = 0; i < l - 1; i++) {
                var h1 = _Util.pointToLine(ArrayExtension.@get(xs, i), ArrayExtension.@get(ys, i), ArrayExtension.@get(xs, i + 1), ArrayExtension.@get(ys, i + 1), point.x, point.y);
                if (h1 < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A hit needs the point inside the bounding box of a piece and the slopes from the point
        /// to both ends to differ by less than 0.1. For the piece (0,0)-(10,10) and the point (5,5)
        /// both slopes are 1, so dk is 0 and the point counts as on the line.
        /// </summary>
        public override bool _contains(IPoint point) {
            var xs = this.lineXs;
            var ys = this.lineYs;
            var l = Math.a(xs.Count, ys.Count);
            for (var i = 0; i < l - 1; i++) {
                var x1 = ArrayExtension.@get(xs, i);
                var y1 = ArrayExtension.@get(ys, i);
                var x2 = ArrayExtension.@get(xs, i + 1);
                var y2 = ArrayExtension.@get(ys, i + 1);
                if (point.x >= Math.a(x1, x2) && point.x <= Math.b(x1, x2) && point.y >= Math.a(y1, y2) && point.y <= Math.b(y1, y2)) {
                    var k1 = (y1 - point.y) / (x1 - point.x);
                    var k2 = (y2 - point.y) / (x2 - point.x);
                    var dk = k1 - k2;
                    if (dk < 0.1 && dk > -0.1) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks every piece of this polyline against every piece of the other shape's point list,
        /// so the cost grows with the product of both point counts; a shape that yields no point
        /// list never intersects.
        /// </summary>
        public override bool _intersectsWith(IShape other) {
            var po = _ShapeUtil._getShapePoints(other);
            if (po == null) {
                return false;
            }
            var points = this._getPoints();
            var pl = points.Count;
            for (var i = 0; i < pl - 1; i++) {
                var pointA = ArrayExtension.@get(points, i);
                var pointB = ArrayExtension.@get(points, i + 1);
                var l = po.Count;
                for (var j = 0; j < l - 1; j++) {
                    var pointC = ArrayExtension.@get(po, j);
                    var pointD = ArrayExtension.@get(po, j + 1);
                    if (_AlgorithmUtils._isCross(pointA, pointB, pointC, pointD)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the inputs are compared (origin arrays, the four coefficient lists and the stroke
        /// width); the sampled polyline is left out because it is derived from them.
        /// </summary>
        public override bool equalsWith(IShape other) {
            return other is _SplineCurveShape && (this == other || _NumberEqualityComparer._numberArrayEqualityComparer
                ._equalsWith((other as _SplineCurveShape)._originXs, this._originXs) && _NumberEqualityComparer._numberArrayEqualityComparer
                ._equalsWith((other as _SplineCurveShape)._originYs, this._originYs) && _PointEqualityComparer._pointArrayEqualityComparer
                ._equalsWith((other as _SplineCurveShape)._a, this._a) && _PointEqualityComparer._pointArrayEqualityComparer
                ._equalsWith((other as _SplineCurveShape)._b, this._b) && _PointEqualityComparer._pointArrayEqualityComparer
                ._equalsWith((other as _SplineCurveShape)._c, this._c) && _PointEqualityComparer._pointArrayEqualityComparer
                ._equalsWith((other as _SplineCurveShape)._d, this._d) && (other as _SplineCurveShape).strokeWidth == this.strokeWidth);
        }

        /// <summary>
        /// Copies the origin arrays and clones every coefficient point so the two shapes share no
        /// point objects; the constructor then samples the curve again.
        /// </summary>
        public override IShape clone() {
            return new _SplineCurveShape(ArrayExtension.slice(this._originXs), ArrayExtension.slice(this._originYs), ArrayExtension.map(this._a, a => a.clone()), ArrayExtension.map(this._b, a => a.clone()), ArrayExtension
                .map(this._c, a => a.clone()), ArrayExtension.map(this._d, a => a.clone()), this.strokeWidth);
        }

        /// <summary>
        /// Answers with itself for the five interface names listed and hands every other name to
        /// the base shape.
        /// </summary>
        public override IQueryInterface queryInterface(string name) {
            switch (name) {
            case "IShapePointsAccesser":
            case "IPolylineShape":
            case "ISegmentedLineShape":
            case "ISplineCurve":
            case "ISegmentHittestShape":
                return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Span count taken from the two segment lists; used as the loop bound in _hittest.
        /// </summary>
        public double _segmentLength => Math.a(this.segmentXs.Count, this.segmentYs.Count);

        /// <summary>
        /// Returns the index of the first span whose sampled pieces pass within the stroke padding
        /// of the point, or -1 if none does. Span k runs from origin point k to k + 1, so the index
        /// tells which pair of data points was hit.
        /// </summary>
        public double _hittest(IPoint point) {
            var xs = this.segmentXs;
            var ys = this.segmentYs;
            for (var x = 0; x < this._segmentLength; x++) {
                var segmentX = ArrayExtension.@get(xs, x);
                var segmentY = ArrayExtension.@get(ys, x);
                for (var y = 0; y < Math.a(segmentX.Count, segmentY.Count) - 1; y++) {
                    var h1 = _Util.pointToLine(ArrayExtension.@get(segmentX, y), ArrayExtension.@get(segmentY, y), ArrayExtension.@get(segmentX, y + 1), ArrayExtension.@get(segmentY, y + 1), point.x, point.y);
                    if (h1 < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth)) {
                        return x;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Two curves connect when the last origin point of either one exactly equals the first
        /// origin point of the other; doubles are compared without tolerance, and any other shape
        /// type never connects.
        /// </summary>
        public bool _isConnect(ISegmentHittestShape shape) {
            if (!(shape is _SplineCurveShape)) {
                return false;
            }
            var other = shape as _SplineCurveShape;
            if (ArrayExtension.@get(this._originXs, this._originXs.Count - 1) == ArrayExtension.@get(other._originXs, 0)
                && ArrayExtension.@get(this._originYs, this._originYs.Count - 1) == ArrayExtension.@get(other._originYs, 0)) {
                return true;
            }
            if (ArrayExtension.@get(other._originXs, other._originXs.Count - 1) == ArrayExtension.@get(this._originXs, 0)
                && ArrayExtension.@get(other._originYs, other._originYs.Count - 1) == ArrayExtension.@get(this._originYs, 0)) {
                return true;
            }
            return false;
        }

        public List<List<double>> _getSegmentXs() {
            return this.segmentXs;
        }

        public List<List<double>> _getSegmentYs() {
            return this.segmentYs;
        }

        /// <summary>
        /// Null means no width; any other value must be zero or more. Writing the check as !(value
        /// &gt;= 0) also rejects NaN, because every comparison with NaN is false.
        /// </summary>
        void setStrokeWidth(double? a) {
            if (a != null) {
                var value = a.GetValueOrDefault();
                if (!(value >= 0)) {
                    throw new RuntimeError(ErrorCode.PositiveOrZeroExpected, a);
                }
            }
            this.strokeWidthValue = a;
        }

        /// <summary>
        /// Appends one coefficient set per span to a, b, c and d without clearing them, so the
        /// lists should start empty for span indices to line up. When prePoint and nextPoint are
        /// given, they replace the repeated end points as the outer control points of the first and
        /// last span.
        /// </summary>
        public static void _calculateCoefficients(List<double> originXs, List<double> originYs, List<IPoint> a, List<IPoint> b, List<IPoint> c, List<IPoint> d,
            IPoint prePoint = null, IPoint nextPoint = null) {
            // Catmull-Rom basis matrix. Its last row picks p1, so a span starts at p1 when u = 0.
            // At u = 1 the four rows add up to weights (0, 0, 1, 0), so the span ends exactly at
            // p2.
            var m = new List<List<double>> {
                new List<double> {
                    -0.5,
                    1.5,
                    -1.5,
                    0.5
                },
                new List<double> {
                    1,
                    -2.5,
                    2,
                    -0.5
                },
                new List<double> {
                    -0.5,
                    0,
                    0.5,
                    0
                },
                new List<double> {
                    0,
                    1,
                    0,
                    0
                }
            };
            var l = (int)Math.a(originXs.Count, originYs.Count);
            // Fewer than two points give no span at all.
            if (l < 2) {
                return;
            }
            // Two points without outer neighbours stay a straight line; buildSegments then sees
            // empty lists and uses the origin points as they are.
            if (l == 2 && prePoint == null && nextPoint == null) {
                return;
            }
            for (var i = 0; i < l - 1; i++) {
                IPoint pointA = new Point(0, 0);
                IPoint pointB = new Point(0, 0);
                IPoint pointC = new Point(0, 0);
                IPoint pointD = new Point(0, 0);
                _SplineCurveShape.getControlPoints(i, originXs, originYs, prePoint, nextPoint, pointA, pointB, pointC, pointD);
                IPoint vectorA = new Point(0, 0);
                IPoint vectorB = new Point(0, 0);
                IPoint vectorC = new Point(0, 0);
                IPoint vectorD = new Point(0, 0);
                // Each coefficient is one matrix row multiplied with the four control coordinates,
                // done separately for x and for y.
                vectorA.x = pointA.x * ArrayExtension.@get(m[0], 0) + pointB.x * ArrayExtension.@get(m[0], 1) + pointC.x * ArrayExtension.@get(m[0], 2) + pointD.x * ArrayExtension.@get(m[0], 3);
                vectorB.x = pointA.x * ArrayExtension.@get(m[1], 0) + pointB.x * ArrayExtension.@get(m[1], 1) + pointC.x * ArrayExtension.@get(m[1], 2) + pointD.x * ArrayExtension.@get(m[1], 3);
                vectorC.x = pointA.x * ArrayExtension.@get(m[2], 0) + pointB.x * ArrayExtension.@get(m[2], 1) + pointC.x * ArrayExtension.@get(m[2], 2) + pointD.x * ArrayExtension.@get(m[2], 3);
                vectorD.x = pointA.x * ArrayExtension.@get(m[3], 0) + pointB.x * ArrayExtension.@get(m[3], 1) + pointC.x * ArrayExtension.@get(m[3], 2) + pointD.x * ArrayExtension.@get(m[3], 3);
                vectorA.y = pointA.y * ArrayExtension.@get(m[0], 0) + pointB.y * ArrayExtension.@get(m[0], 1) + pointC.y * ArrayExtension.@get(m[0], 2) + pointD.y * ArrayExtension.@get(m[0], 3);
                vectorB.y = pointA.y * ArrayExtension.@get(m[1], 0) + pointB.y * ArrayExtension.@get(m[1], 1) + pointC.y * ArrayExtension.@get(m[1], 2) + pointD.y * ArrayExtension.@get(m[1], 3);
                vectorC.y = pointA.y * ArrayExtension.@get(m[2], 0) + pointB.y * ArrayExtension.@get(m[2], 1) + pointC.y * ArrayExtension.@get(m[2], 2) + pointD.y * ArrayExtension.@get(m[2], 3);
                vectorD.y = pointA.y * ArrayExtension.@get(m[3], 0) + pointB.y * ArrayExtension.@get(m[3], 1) + pointC.y * ArrayExtension.@get(m[3], 2) + pointD.y * ArrayExtension.@get(m[3], 3);
                ArrayExtension.push(a, new IPoint[] { vectorA });
                ArrayExtension.push(b, new IPoint[] { vectorB });
                ArrayExtension.push(c, new IPoint[] { vectorC });
                ArrayExtension.push(d, new IPoint[] { vectorD });
            }
        }

        /// <summary>
        /// Fills p0..p3 in place for the span at index: p1 and p2 are the span ends, and p0 and p3
        /// are their outer neighbours. At the first span p0 repeats p1, and at the last span p3
        /// repeats p2, unless prePoint or nextPoint supply them. With four points and index 0: p0 =
        /// p1 = point 0, p2 = point 1, p3 = point 2.
        /// </summary>
        static void getControlPoints(int index, List<double> xs, List<double> ys, IPoint prePoint, IPoint nextPoint, IPoint p0, IPoint p1, IPoint p2, IPoint p3) {
            var l = Math.a(xs.Count, ys.Count);
            p0.x = index == 0 ? ArrayExtension.@get(xs, index) : ArrayExtension.@get(xs, index - 1);
            p0.y = index == 0 ? ArrayExtension.@get(ys, index) : ArrayExtension.@get(ys, index - 1);
            p1.x = ArrayExtension.@get(xs, index);
            p1.y = ArrayExtension.@get(ys, index);
            p2.x = ArrayExtension.@get(xs, index + 1);
            p2.y = ArrayExtension.@get(ys, index + 1);
            if (index == l - 2) {
                p3.x = ArrayExtension.@get(xs, index + 1);
                p3.y = ArrayExtension.@get(ys, index + 1);
            }
            else {
                p3.x = ArrayExtension.@get(xs, index + 2);
                p3.y = ArrayExtension.@get(ys, index + 2);
            }
            if (index == 0) {
                if (prePoint != null) {
                    p0.x = prePoint.x;
                    p0.y = prePoint.y;
                }
            }
            if (index == l - 2) {
                if (nextPoint != null) {
                    p3.x = nextPoint.x;
                    p3.y = nextPoint.y;
                }
            }
        }

        /// <summary>
        /// Clears xs and ys, then either samples the spline or, for two points with no
        /// coefficients, uses the origin points as one straight segment.
        /// </summary>
        void buildSegments(List<double> originXs, List<double> originYs, List<double> xs, List<double> ys, List<List<double>> segmentXs, List<List<double>> segmentYs,
            List<IPoint> coefficientsA, List<IPoint> coefficientsB, List<IPoint> coefficientsC, List<IPoint> coefficientsD) {
            var tinyDecimal = 0.002;
            var threshX = 1d;
            var threshY = 1d;
            ArrayExtension.setLength(xs, 0);
            ArrayExtension.setLength(ys, 0);
            var l = (int)Math.a(originXs.Count, originYs.Count);
            if (l > 2 || coefficientsA.Count != 0 || coefficientsB.Count != 0 || coefficientsC.Count != 0 || coefficientsD.Count != 0) {
                var prePoint = this.interpolate(0, l, coefficientsA, coefficientsB, coefficientsC, coefficientsD);
                var cx = new List<double> { prePoint.x };
                var cy = new List<double> { prePoint.y };
                ArrayExtension.push(xs, new double[] { prePoint.x });
                ArrayExtension.push(ys, new double[] { prePoint.y });
                // The parameter step grows with the point count, so about 500 samples are
                // evaluated across the whole curve. With 5 points the step is 0.01, which gives
                // roughly 99 inner samples per span. From 500 points on the step reaches 1, so no
                // inner samples are taken and only the origin points remain.
                var stepLength = l * tinyDecimal;
                // A sample is kept only if it lies at least 3 units from the last kept sample in x
                // or in y, which thins out flat stretches.
                var minDistanceX = 3 * threshX;
                var minDistanceY = 3 * threshY;
                for (var k = 0; k < l - 1; k++) {
                    for (var t = stepLength; t < 1; t += stepLength) {
                        var point = this.interpolate(t + k, l, coefficientsA, coefficientsB, coefficientsC, coefficientsD);
                        // prePoint is not moved to the origin point appended at the end of a span,
                        // so the distance test carries over from the last kept sample across span
                        // boundaries.
                        if (Math.abs(prePoint.x - point.x) >= minDistanceX || Math.abs(prePoint.y - point.y) >= minDistanceY) {
                            ArrayExtension.push(cx, new double[] { point.x });
                            ArrayExtension.push(cy, new double[] { point.y });
                            ArrayExtension.push(xs, new double[] { point.x });
                            ArrayExtension.push(ys, new double[] { point.y });
                            prePoint = point;
                        }
                    }
                    // Closing each span's list with the exact origin point, and starting the next
                    // list with it, keeps consecutive segments touching.
                    ArrayExtension.push(cx, new double[] { ArrayExtension.@get(originXs, k + 1) });
                    ArrayExtension.push(cy, new double[] { ArrayExtension.@get(originYs, k + 1) });
                    ArrayExtension.push(segmentXs, new[] { cx });
                    ArrayExtension.push(segmentYs, new[] { cy });
                    cx = new List<double> { ArrayExtension.@get(originXs, k + 1) };
                    cy = new List<double> { ArrayExtension.@get(originYs, k + 1) };
                    // The exact origin point also goes into the flat polyline, so the polyline
                    // passes through every data point even when nearby samples were dropped.
                    ArrayExtension.push(xs, new double[] { ArrayExtension.@get(originXs, k + 1) });
                    ArrayExtension.push(ys, new double[] { ArrayExtension.@get(originYs, k + 1) });
                }
            }
            else {
                // Straight case: the flat polyline gets the origin coordinates, and the single
                // segment entry is built from the origin lists.
                ArrayExtension.push(xs, ArrayExtension.toArray(originXs));
                ArrayExtension.push(ys, ArrayExtension.toArray(originYs));
                ArrayExtension.push(segmentXs, new[] { originXs });
                ArrayExtension.push(segmentYs, new[] { originYs });
            }
        }

        /// <summary>
        /// Evaluates the spline at the global parameter t: the integer part picks the span, clamped
        /// to 0..count-2, and the remainder u goes into a*u^3 + b*u^2 + c*u + d in Horner form. For
        /// t = 2.25 with five points, span 2 is used with u = 0.25; t = 4 is clamped to span 3 with
        /// u = 1, which gives the last point.
        /// </summary>
        IPoint interpolate(double t, int count, List<IPoint> coefficientsA, List<IPoint> coefficientsB, List<IPoint> coefficientsC, List<IPoint> coefficientsD) {
            var i = Math.floor(t);
            if (i < 0) {
                i = 0;
            }
            if (i > count - 2) {
                i = count - 2;
            }
            var u = t - i;
            var x = ((ArrayExtension.@get(coefficientsA, i).x * u + ArrayExtension.@get(coefficientsB, i).x) * u + ArrayExtension.@get(coefficientsC, i).x) * u + ArrayExtension.@get(coefficientsD, i).x;
            var y = ((ArrayExtension.@get(coefficientsA, i).y * u + ArrayExtension.@get(coefficientsB, i).y) * u + ArrayExtension.@get(coefficientsC, i).y) * u + ArrayExtension.@get(coefficientsD, i).y;
            return new Point(x, y);
        }

        /// <summary>
        /// Pairs xs and ys by index into new point objects, up to the count that Math.a returns for
        /// the two list lengths.
        /// </summary>
        List<IPoint> toPoints(List<double> xs, List<double> ys) {
            var result = new List<IPoint>();
            var l = (int)Math.a(xs.Count, ys.Count);
            for (var i = 0; i < l; i++) {
                ArrayExtension.push(result, new IPoint[] { new Point(ArrayExtension.@get(xs, i), ArrayExtension.@get(ys, i)) });
            }
            return result;
        }
    }
}
