/*
 * Tests whether segment p→p2 meets segment q→q2 and returns the meeting point, using 2D cross
 * products of the two direction vectors. _isCross only checks whether _getCrossPoint found a
 * point.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AlgorithmUtils
    {
        public static bool _isCross(IPoint p, IPoint p2, IPoint q, IPoint q2)
        {
            return _getCrossPoint(p, p2, q, q2) != null;
        }
        public static IPoint _getCrossPoint(IPoint p, IPoint p2, IPoint q, IPoint q2)
        {
            IPoint p1T = _Minus(p2, p), q1T = _Minus(q2, q);
            double cross = _Cross(p1T, q1T);
            // A zero cross product means the segments are parallel or collinear, and every path in
            // this branch returns null, so such segments never count as crossing, even when they
            // overlap or share an endpoint.
            if (cross == 0)
            {
                if (p2.equalsWith(q2) || p2.equalsWith(q) || p.equalsWith(q) || p.equalsWith(q2))
                    return null;
                if (_AllSame(q.y - p.y < 0, q.y - p2.y < 0, q2.y - p.y < 0, q2.y - p2.y < 0) &&
                    _AllSame(q.x - p.x < 0, q.x - p2.x < 0, q2.x - p.x < 0, q2.x - p2.x < 0))
                    return null;
                return null;
            }
            else
            {
                // xP and xQ are the fractions along p→p2 and q→q2 at the meeting point; for
                // p=(0,0), p2=(2,2), q=(0,2), q2=(2,0), both are 0.5, which gives (1,1).
                double xP = _Cross(_Minus(q, p), q1T) / cross;
                double xQ = _Cross(_Minus(q, p), p1T) / cross;

                // The bounds are inclusive, so non-parallel segments that touch at an endpoint
                // still cross.
                if (xP < 0 || xP > 1 || xQ < 0 || xQ > 1)
                    return null;
                return new Point(p.x + xP * p1T.x, p.y + xP * p1T.y);
            }
        }
        private static double _Cross(IPoint a, IPoint b)
        {
            return a.x * b.y - a.y * b.x;
        }
        private static IPoint _Minus(IPoint a, IPoint b)
        {
            return new Point(a.x - b.x, a.y - b.y);
        }
        private static bool _AllSame(params bool[] a)
        {
            var t = a[0];
            for (var i = 1; i < a.Length; i++)
            {
                if (a[i] != t)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
