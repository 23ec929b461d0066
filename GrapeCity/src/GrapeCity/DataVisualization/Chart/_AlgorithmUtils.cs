/*
 * Tests whether segments p–p2 and q–q2 intersect and returns the crossing point, using 2D cross
 * products of their direction vectors; _isCross only checks that result against null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @hidden
     */
    public class _AlgorithmUtils
    {
        public static bool _isCross(IPoint p, IPoint p2, IPoint q, IPoint q2)
        {
            return _getCrossPoint(p, p2, q, q2) != null;
        }
        public static IPoint _getCrossPoint(IPoint p, IPoint p2, IPoint q, IPoint q2)
        {
            var p12 = _sub(p2, p);
            var q12 = _sub(q2, q);
            var cross12 = _cross(p12, q12);
            var crossT1 = _cross(_sub(q, p), p12);

            // Every pair whose direction cross product is zero, whether collinear or merely
            // parallel, ends up returning null, so overlapping or touching collinear segments
            // never count as crossing.
            if (crossT1 == 0 && cross12 == 0)
            {
                // collinear
                if (p.equalsWith(q) || p.equalsWith(q2) || p2.equalsWith(q) || p2.equalsWith(q2))
                {
                    return null;
                }

                if (_allEqual(q.x - p.x < 0, q.x - p2.x < 0, q2.x - p.x < 0, q2.x - p2.x < 0)
                    && _allEqual(q.y - p.y < 0, q.y - p2.y < 0, q2.y - p.y < 0, q2.y - p2.y < 0))
                {
                    return null;
                }
            }

            // parallel
            if (cross12 == 0)
            {
                return null;
            }

            // t1 is the fraction along q–q2 and t2 the fraction along p–p2; for example p
            // (0,0)–(2,2) and q (0,2)–(2,0) give cross12 -8 and both numerators -4, so t1 = t2 =
            // 0.5 and the point is (1,1).
            var t1 = crossT1 / cross12;
            var t2 = _cross(_sub(q, p), q12) / cross12;

            // The bounds are inclusive, so segments that meet at an endpoint still count as
            // crossing.
            if (t2 >= 0 && t2 <= 1 && t1 >= 0 && t1 <= 1)
            {
                // cross
                var p3 = p.x + t2 * p12.x;
                var p3y = p.y + t2 * p12.y;
                var point = new Point(p3, p3y);
                return point;
            }
            return null;
        }
        private static double _cross(IPoint a, IPoint b)
        {
            return a.x * b.y - a.y * b.x;
        }
        private static IPoint _sub(IPoint a, IPoint b)
        {
            return new Point(a.x - b.x, a.y - b.y);
        }
        private static bool _allEqual(params bool[] a)
        {
            var result = a[0];
            for (int i = 1; i < a.Length; i++)
            {
                if (a[i] != result)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
