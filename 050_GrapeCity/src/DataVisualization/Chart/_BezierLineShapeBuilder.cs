/*
 * Builds a Bézier curve from a run of points by skipping null points and splitting the rest into
 * parallel x and y lists. These lists and the neighbouring points before and after the run go to
 * the control-point calculation, and the resulting shape is returned.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BezierLineShapeBuilder
    {
        public static readonly _BezierLineShapeBuilder _defaultBuilder = new _BezierLineShapeBuilder();

        public IPolylineShape _buildBezierLineShape(List<IPoint> points, IPoint prePoint, IPoint nextPoint)
        {
            var xs = new List<double>();
            var ys = new List<double>();

            points.forEach((p) =>
            {
                // Null points are dropped from both lists together, so xs and ys always stay the
                // same length.
                if (p == null)
                {
                    return;
                }
                xs.push(p.x);
                ys.push(p.y);
            });

            var controlPos = new List<List<double>>();

            _BezierCurveShape._calculateControlPoints(xs, ys, controlPos, prePoint, nextPoint);
            return new _BezierCurveShape(xs, ys, controlPos);
        }
    }
}
