/*
 * Models an open chain of points with an optional non-negative stroke width, and answers hit,
 * containment, intersection and equality queries for it. Every geometric query walks consecutive
 * point pairs i and i+1, so n points give n-1 segments, and a list with fewer than two points
 * matches nothing. Per-segment x and y pairs are built lazily on first request and cached in
 * protected lists, which subclasses can rebuild by overriding _initSegmentInfo. The stroke width
 * is checked once at construction and sets the padding used by the stroke and segment hit tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _PolylineShape : _BaseShape, IPolylineShape, IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>, IShapePointsAccesser, ISegmentHittestShape, ISegmentedLineShape
    {
        /// <summary>
        /// The working point list that all queries and _getPoints use; the field is readonly, but
        /// its contents are not.
        /// </summary>
        private readonly List<IPoint> _points;
        private double? _strokeWidth;
        /// <summary>
        /// Each entry holds the two x values of one segment, in the same order as _points;
        /// _segmentYs holds the matching y values. Both start empty and are filled by
        /// _initSegmentInfo.
        /// </summary>
        protected List<List<double>> _segmentXs;
        protected List<List<double>> _segmentYs;

        public _PolylineShape(List<IPoint> points, double? strokeWidth = null)
        {
            this._points = ArrayExtension.slice<IPoint>(points);
            // Runs before the segment caches are created, so a negative width throws before the
            // rest of the object is set up.
            this.SetStrokeWidth(strokeWidth);
            this._segmentXs = new List<List<double>>();
            this._segmentYs = new List<List<double>>();
        }

        public List<IPoint> points
        {
            get
            {
                // Maps each point through its clone(), so callers edit the returned points rather
                // than the stored ones; _getPoints returns the stored list itself.
                return ArrayExtension.map<IPoint, IPoint>(this._points, (Func<IPoint, IPoint>)((a) => 
                {
                    return a.clone();
                }));
            }
        }
 
        [Obsolete("The \"IPolylineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
        public double? width
        {
            get
            {
                return this.strokeWidth;
            }
        }

        public double? strokeWidth
        {
            get
            {
                return this._strokeWidth;
            }
        }

        public List<IPoint> _getPoints()
        {
            return this._points;
        }

        /// <summary>
        /// True when the point lies within the stroke-width padding of any segment. This is the
        /// same test as _hittest, but it returns a bool instead of the segment index.
        /// </summary>
        public override bool _containsInStroke(IPoint point)
        {
            for (int i = 0; i < this._points.Count - 1; i++)
            {
                if (_Util.pointToLine(ArrayExtension.get<IPoint>(this._points, i).x, ArrayExtension.get<IPoint>(this._points, i).y, ArrayExtension.get<IPoint>(this._points, i + 1).x, ArrayExtension.get<IPoint>(this._points, i + 1).y, point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth))
                {
                    return true;
                }
            }
            return false;
        }

        public override bool _contains(IPoint point)
        {
            for (int i = 0; i < this._points.Count - 1; i++)
            {
                IPoint aPoint = ArrayExtension.get<IPoint>(this._points, i);
                IPoint bPoint = ArrayExtension.get<IPoint>(this._points, i + 1);
                // These four checks reject points outside the segment's bounding box before the
                // slope comparison runs.
                if (!(point.x >= GrapeCity.DataVisualization.TypeScript.Math.Min(aPoint.x, bPoint.x)))
                {
                    continue;
                }
                if (!(point.x <= GrapeCity.DataVisualization.TypeScript.Math.Max(aPoint.x, bPoint.x)))
                {
                    continue;
                }
                if (!(point.y >= GrapeCity.DataVisualization.TypeScript.Math.Min(aPoint.y, bPoint.y)))
                {
                    continue;
                }
                if (!(point.y <= GrapeCity.DataVisualization.TypeScript.Math.Max(aPoint.y, bPoint.y)))
                {
                    continue;
                }
                // Slopes from the query point to each endpoint; on a straight segment they match.
                // Example: A(0,0), B(4,4), P(2,2) gives slopes 1 and 1, so the difference is 0 and
                // the point counts as contained.
                double slopeA = (aPoint.y - point.y) / (aPoint.x - point.x);
                double slopeB = (bPoint.y - point.y) / (bPoint.x - point.x);
                double thita = slopeA - slopeB;
                // The tolerance is an absolute slope difference of 0.1, not a distance in pixels.
                if (thita < 0.1 && thita > -0.1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only another _PolylineShape can intersect; every pair of segments, one from each shape,
        /// is passed to _isCross, and the first crossing returns true.
        /// </summary>
        public override bool _intersectsWith(IShape other)
        {
            if (!(other is _PolylineShape))
            {
                return false;
            }
            _PolylineShape other1 = other as _PolylineShape;
            for (int index = 0; index < this._points.Count - 1; index++)
            {
                IPoint point1 = ArrayExtension.get<IPoint>(this._points, index);
                IPoint point2 = ArrayExtension.get<IPoint>(this._points, index + 1);
                for (int otherIndex = 0; otherIndex < other1._points.Count - 1; otherIndex++)
                {
                    IPoint point3 = ArrayExtension.get<IPoint>(other1._points, otherIndex);
                    IPoint point4 = ArrayExtension.get<IPoint>(other1._points, otherIndex + 1);
                    if (_AlgorithmUtils._isCross(point1, point2, point3, point4))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override string type
        {
            get
            {
                return "Polyline";
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPolylineShape":
                    return this;
                case "ISegmentedLineShape":
                case "ISegmentHittestShape":
                case "IShapePointsAccesser":
                    return this;
            }
            return base.queryInterface(name);
        }

        /// <summary>
        /// Equal only to another _PolylineShape with the same stroke width and matching points. Two
        /// null widths count as equal, while a null width against a set width does not.
        /// </summary>
        public override bool equalsWith(IShape other)
        {
            if (other == null)
            {
                return false;
            }
            if (this == other)
            {
                return true;
            }
            if (!(other is _PolylineShape))
            {
                return false;
            }
            if ((other as _PolylineShape).strokeWidth != this.strokeWidth)
            {
                return false;
            }
            return _PointEqualityComparer._pointArrayEqualityComparer._equalsWith((other as _PolylineShape)._points, this._points);
        }

        /// <summary>
        /// Clones the points too, so the copy shares no point objects with this shape.
        /// </summary>
        public override IShape clone()
        {
            return new _PolylineShape(ArrayExtension.map<IPoint, IPoint>(this._points, (Func<IPoint, IPoint>)((a) => 
            {
                return a.clone();
            })), this.strokeWidth);
        }

        /// <summary>
        /// Segment count, not geometric length: 4 points give 3.
        /// </summary>
        public virtual double _segmentLength
        {
            get
            {
                return this._points.Count - 1;
            }
        }

        /// <summary>
        /// Returns the index of the first segment within padding of the point, scanning from the
        /// start, or -1 when none is close enough. When two segments are both close, the lower
        /// index wins.
        /// </summary>
        public virtual double _hittest(IPoint point)
        {
            for (int index = 0; index < this._points.Count - 1; index++)
            {
                if (_Util.pointToLine(ArrayExtension.get<IPoint>(this._points, index).x, ArrayExtension.get<IPoint>(this._points, index).y, ArrayExtension.get<IPoint>(this._points, index + 1).x, ArrayExtension.get<IPoint>(this._points, index + 1).y, point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth))
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Joined when this shape's last point equals the other's first point, or the other's last
        /// point equals this one's first. Each shape must have at least one point, because both the
        /// first and the last entries are read.
        /// </summary>
        public bool _isConnect(ISegmentHittestShape shape)
        {
            if (!(shape is _PolylineShape))
            {
                return false;
            }
            _PolylineShape other = shape as _PolylineShape;
            _PointEqualityComparer comparer = _PointEqualityComparer._pointEqualityComparer;
            if (comparer._equalsWith(ArrayExtension.get<IPoint>(this._points, this._points.Count - 1), ArrayExtension.get<IPoint>(other._points, 0)))
            {
                return true;
            }
            if (comparer._equalsWith(ArrayExtension.get<IPoint>(other._points, other._points.Count - 1), ArrayExtension.get<IPoint>(this._points, 0)))
            {
                return true;
            }
            return false;
        }

        public virtual List<List<double>> _getSegmentXs()
        {
            // Builds the cache only while it is empty and there is at least one segment; a
            // one-point shape returns the empty list every time.
            if (this._segmentXs.Count == 0 && this._points.Count > 1)
            {
                this._initSegmentInfo();
            }
            return this._segmentXs;
        }

        public virtual List<List<double>> _getSegmentYs()
        {
            if (this._segmentYs.Count == 0 && this._points.Count > 1)
            {
                this._initSegmentInfo();
            }
            return this._segmentYs;
        }

        private void SetStrokeWidth(double? value)
        {
            // The negated comparison also rejects NaN, since NaN >= 0 is false; null is allowed
            // and means no width was given.
            if (value.HasValue && !(value.Value >= 0))
            {
                throw new RuntimeError(ErrorCode.PositiveOrZeroExpected, value);
            }
            this._strokeWidth = value;
        }

        protected virtual void _initSegmentInfo()
        {
            // Fresh lists replace the old ones, so calling this again does not append duplicate
            // segments.
            this._segmentXs = new List<List<double>>();
            this._segmentYs = new List<List<double>>();
            for (int index = 0; index < this._points.Count - 1; index++)
            {
                // Each segment's two endpoints are split into an x pair and a y pair. Example:
                // points (0,0),(2,3),(5,1) give xs [[0,2],[2,5]] and ys [[0,3],[3,1]].
                List<IPoint> segment = new List<IPoint>() { ArrayExtension.get<IPoint>(this._points, index), ArrayExtension.get<IPoint>(this._points, index + 1) };
                ArrayExtension.push<List<double>>(this._segmentXs, new List<double>[] { ArrayExtension.map(segment, (IPoint a) => a.x) });
                ArrayExtension.push<List<double>>(this._segmentYs, new List<double>[] { ArrayExtension.map(segment, (IPoint a) => a.y) });
            }
        }
    }
}
