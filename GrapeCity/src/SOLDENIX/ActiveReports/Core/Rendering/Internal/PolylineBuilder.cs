/*
 * Links line segments end to end into chains of points and keeps the chains that close as
 * polygons. Add offers a segment to each open chain in turn; the first that accepts it either
 * moves to the closed list if it now closes, or tries to merge one later open chain into itself. A
 * segment that no chain accepts starts a new open chain. CreatePolygon builds a PolygonSet from
 * closed chains alone, and LineSegment computes intersections between segments within small
 * tolerances.
 */
using System.Collections.Generic;
using System.Numerics;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Class that holds information about one polygon
    /// </summary>
    internal class PolylineBuilder
    {
        /// <summary>
        /// Chains that have not yet closed; only these are offered new segments.
        /// </summary>
        private readonly LinkedList<PolylineChain> _openPolyLines = new LinkedList<PolylineChain>();

        /// <summary>
        /// Chains that closed after a link; only these become polygons.
        /// </summary>
        private readonly LinkedList<PolylineChain> _closedPolyLines = new LinkedList<PolylineChain>();

        /// <summary>
        /// Add chain of points to the polygon.
        /// If a given chain of points connects two already existing chains, it will be concatenated with the already existing chain.
        /// When multiple chains are connected, the end result is one chain of points that constitutes the whole polygon.
        /// </summary>
        public void Add(LineSegment pSegment)
        {
            for (var curEl = _openPolyLines.First; curEl != null;)
            {
                var tempNext = curEl.Next;
                var polyLine = curEl.Value;
                // A segment joins at most one chain, since every branch after a successful link
                // returns.
                if (polyLine.LinkSegment(pSegment))
                {
                    if (polyLine.IsClosed())
                    {
                        _closedPolyLines.AddLast(polyLine);
                        _openPolyLines.Remove(curEl);
                        return;
                    }
                    else
                    {
                        // Only chains after the current node are tried, and at most one merge
                        // happens per Add; the merged chain stays in the open list.
                        for (var curOpenPolyline = curEl.Next; curOpenPolyline != null;)
                        {
                            var tempNext2 = curOpenPolyline.Next;
                            //if held chain can be connected to an already existing chain, it is concatenated
                            if (polyLine.LinkPointChain(curOpenPolyline.Value))
                            {
                                _openPolyLines.Remove(curOpenPolyline);
                                return;
                            }

                            curOpenPolyline = tempNext2;
                        }
                    }

                    return;
                }
                curEl = tempNext;
            }

            // No open chain accepted the segment, so it begins a new open chain.
            _openPolyLines.AddLast(new PolylineChain(pSegment));
        }

        // method needed to check if there are any open chains that haven't been closed.
        // this is useful sometimes since polygons without a fill color don't need to be closed
        public int OpenPolyLinesCount => _openPolyLines.Count;

        /// <summary>
        /// Generate polygon from the chains
        /// </summary>
        // create a collection of polygons
        public PolygonSet CreatePolygon()
        {
            var outputPolygon = new PolygonSet();

            // Each closed chain becomes one Polygon2 holding its points in chain order; open
            // chains contribute nothing.
            for (var i = _closedPolyLines.First; i != null; i = i.Next)
            {
                var polygon = new Polygon2(outputPolygon);
                for (var j = i.Value.First; j != null; j = j.Next)
                {
                    polygon.Add(j.Value);
                }
                outputPolygon.Add(polygon);
            }

            return outputPolygon;
        }

        public void Clear()
        {
            _closedPolyLines.Clear();
            _openPolyLines.Clear();
        }

        public PolylineBuilder() { }
    }

    internal struct LineSegment
    {
        private Vector2 _from;

        private Vector2 _to;
        /// <summary>
        /// EPSILON is a distance for snapping computed points onto existing endpoints;
        /// SQUARE_EPSILON bounds squared cross products relative to squared lengths, so the
        /// parallel test does not depend on segment size.
        /// </summary>
        private const double EPSILON = 0.00000001;
        private const double SQUARE_EPSILON = 0.0000001;

        public Vector2 From => _from;

        public Vector2 To => _to;

        public LineSegment(Vector2 a, Vector2 b)
        {
            _from = a;
            _to = b;
        }

        public List<Vector2> GetIntersectionsWith(LineSegment s)
        {
            var returnValue = new List<Vector2>(2);
            var pointTemp1 = _from;
            var pointTemp2 = s._from;
            var d1 = new Vector2(_to.X - pointTemp1.X, _to.Y - pointTemp1.Y);
            var d2 = new Vector2(s._to.X - pointTemp2.X, s._to.Y - pointTemp2.Y);
            var D = new Vector2(pointTemp2.X - pointTemp1.X, pointTemp2.Y - pointTemp1.Y);

            double cross = d1.X * d2.Y - d1.Y * d2.X;
            double squareCross = cross * cross;
            double sq1 = d1.X * d1.X + d1.Y * d1.Y;
            double sq2 = d2.X * d2.X + d2.Y * d2.Y;
            if (squareCross > SQUARE_EPSILON * sq1 * sq2)
            {
                // t1 and t2 locate the crossing along this segment and along s, from 0 at From to
                // 1 at To; a value outside that range means the lines meet beyond a segment. For
                // (0,0)-(2,0) against (1,-1)-(1,1): cross is 4, t1 and t2 are both 0.5, giving
                // (1,0).
                double t1 = (D.X * d2.Y - D.Y * d2.X) / cross;
                if (t1 < 0 || t1 > 1)
                {
                    return returnValue;
                }

                double t2 = (D.X * d1.Y - D.Y * d1.X) / cross;
                if (t2 < 0 || t2 > 1)
                {
                    return returnValue;
                }

                var r = new Vector2((float)(pointTemp1.X + t1 * d1.X), (float)(pointTemp1.Y + t1 * d1.Y));
                // Snapping makes a result within EPSILON of an endpoint exactly equal to it; when
                // several endpoints qualify, the last check wins.
                if (Vector2.Distance(r, _from) < EPSILON) r = _from;
                if (Vector2.Distance(r, _to) < EPSILON) r = _to;
                if (Vector2.Distance(r, s._from) < EPSILON) r = s._from;
                if (Vector2.Distance(r, s._to) < EPSILON) r = s._to;

                returnValue.Add(r);
                return returnValue;
            }
            // Parallel directions: unless D also lies along d1, the segments sit on distinct lines
            // and share no point.
            double squareD = D.X * D.X + D.Y * D.Y;
            cross = D.X * d1.Y - D.Y * d1.X;
            if (cross * cross > SQUARE_EPSILON * sq1 * squareD) // parallels
            {
                return returnValue;
            }
            // t and t2min are where s.From and s.To fall along this segment's parameter, and their
            // overlap with 0 to 1 is the shared part. This (0,0)-(4,0) with s (2,0)-(6,0) gives t
            // 0.5 and t2min 1.5, overlap 0.5 to 1, so the points are (2,0) and (4,0).
            double t = (d1.X * D.X + d1.Y * D.Y) / sq1;
            double t2min = t + (d1.X * d2.X + d1.Y * d2.Y) / sq1;
            double min = t < t2min ? t : t2min;
            double max = t > t2min ? t : t2min;
            var return_t = new double[2];
            var amount = ComputeIntersection(0, 1, min, max, return_t);
            if (amount > 0)
            {
                var r = new Vector2((float)(pointTemp1.X + return_t[0] * d1.X), (float)(pointTemp1.Y + return_t[0] * d1.Y));
                if (Vector2.Distance(r, _from) < EPSILON) r = _from;
                if (Vector2.Distance(r, _to) < EPSILON) r = _to;
                if (Vector2.Distance(r, s._from) < EPSILON) r = s._from;
                if (Vector2.Distance(r, s._to) < EPSILON) r = s._to;

                returnValue.Add(r);
                if (amount > 1)
                {
                    returnValue.Add(new Vector2((float)(pointTemp1.X + return_t[1] * d1.X), (float)(pointTemp1.Y + return_t[1] * d1.Y)));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Overlaps the ranges a0..a1 and b0..b1, each expected in ascending order: 0 when they are
        /// disjoint, 1 with the shared value when they only touch at an end, otherwise 2 with the
        /// bounds of the overlap.
        /// </summary>
        private int ComputeIntersection(double a0, double a1, double b0, double b1, double[] values)
        {
            if (a1 < b0 || a0 > b1)
            {
                return 0;
            }
            if(a1 > b0)
            {
                if(a0 < b1)
                {
                    values[0] = a0 < b0 ? b0 : a0;
                    values[1] = a1 > b1 ? b1 : a1;
                    return 2;
                }
                values[0] = a0;
                return 1;
            }
            values[0] = a1;
            return 1;
        }
    }
}
