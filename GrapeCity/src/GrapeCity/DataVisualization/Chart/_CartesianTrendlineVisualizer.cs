/*
 * Turns trendline data values into a drawable shape for a cartesian group. Each x,y pair is mapped
 * through the horizontal and vertical axis scale models into plot coordinates, then joined as a
 * spline curve or as a straight polyline. When the plot swaps axes the two lists trade places
 * first, and in polygonal or radial mode the scaled values are read as radius and angle around the
 * group's centre. Pairs that either scale cannot map are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrendlineVisualizer
    {
        static public IPolylineShape _visualize(ICartesianGroupView groupView, List<double> xs, List<double> ys, bool? useSpline = null)
        {
            IPolylineShape fffff()
            {
                // Missing or unequal-length lists yield null instead of a shape, so callers must
                // accept a null result.
                if (xs == null) return null;
                if (ys == null) return null;

                if (xs.Count != ys.Count) return null;

                var xs1000 = new List<double>();
                var ys1000 = new List<double>();
                var horzAxis = groupView._horizontalAxisView();
                var vertAxis = groupView._verticalAxisView();

                // Only the local references are swapped, so the horizontal axis scales what were y
                // values while the caller's lists stay as they were.
                if (groupView._getCartesianPlotView()._swapAxes())
                {
                    var tmp = xs;
                    xs = ys;
                    ys = tmp;
                }

                var mode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
                if (mode == AxisMode.Polygonal || mode == AxisMode.Radial)
                {
                    var f = 0;
                    while (f < xs.Count)
                    {
                        // The vertical axis gives the angle and the horizontal axis the radius;
                        // the polar result is then offset by _cx and _cy.
                        var angle = vertAxis._scaleModel._value(ys[f]);
                        var radius = horzAxis._scaleModel._value(xs[f]);
                        if (angle != null && radius != null)
                        {
                            xs1000.push((radius.Value * cos(angle.Value)) + groupView._cx());
                            ys1000.push((radius.Value * sin(angle.Value)) + groupView._cy());
                        }
                        f++;
                    }
                }
                else
                {
                    var g = 0;
                    while (g < xs.Count)
                    {
                        var x = xs[g];
                        var y = ys[g];
                        var xx = horzAxis._scaleModel._value(x);
                        var yy = vertAxis._scaleModel._value(y);
                        if (xx != null && yy != null)
                        {
                            xs1000.push(xx.Value);
                            ys1000.push(yy.Value);
                        }
                        g++;
                    }
                }

                // A null flag gives a polyline. A non-null flag gives a spline when it is true or
                // when fewer than 200 points survived, so false switches to a polyline only from
                // 200 points up.
                if (useSpline != null && (useSpline.Value || xs1000.Count < 200))
                {
                    return createSplineShape(xs1000, ys1000);
                }

                var d = 0;
                var points1000 = new List<IPoint>();
                while (d < xs1000.Count)
                {
                    var x = xs1000[d];
                    var y = ys1000[d];
                    points1000.push(new Point(x, y));
                    d++;
                }
                return new _PolylineShape(points1000, null);
            }
            return fffff();
        }

        static private IPolylineShape createSplineShape(List<double> xs, List<double> ys)
        {
            var points1000 = new List<IPoint>();
            var points1001 = new List<IPoint>();
            var points1002 = new List<IPoint>();
            var points1003 = new List<IPoint>();
            // The same four lists given to _calculateCoefficients are passed to the shape, so
            // anything stored in them goes with the curve.
            _SplineCurveShape._calculateCoefficients(xs, ys, points1000, points1001, points1002, points1003, null, null);

            return new _SplineCurveShape(xs, ys, points1000, points1001, points1002, points1003, null);
        }
    }
}
