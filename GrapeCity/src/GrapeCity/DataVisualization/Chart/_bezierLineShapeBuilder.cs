/*
 * Turns a list of points into a Bezier polyline shape. It splits the non-null points into parallel
 * x and y lists. It then has _BezierCurveShape._calculateControlPoints fill a control-point path,
 * using the neighbouring points.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    using z = System.Decimal;

    public class _BezierLineShapeBuilder
    {
        public static readonly _BezierLineShapeBuilder _defaultBuilder = new _BezierLineShapeBuilder();

        public IPolylineShape _buildBezierLineShape(List<IPoint> points,IPoint prePoint, IPoint nextPoint)
        {
            var bcia = new List<double>();
            var YValues = new List<double>();
            points.forEach(a =>
            {
                // Null points are dropped from both lists together, so the x and y lists stay
                // index-aligned.
                if (a == null) return;
                bcia.push(a.x);
                YValues.push(a.y);
            });

            var path = new List<List<double>>();
            _BezierCurveShape._calculateControlPoints(bcia, YValues, path, prePoint, nextPoint);

            return new _BezierCurveShape(bcia, YValues, path);
        }
    }
}
