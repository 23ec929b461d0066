/*
 * Turns paired trendline data values into a drawable shape in plot coordinates. _visualize maps
 * each pair through the horizontal and vertical axis scale models and drops any pair where either
 * side has no scaled value. In polygonal or radial axis mode, the scaled vertical value is used as
 * an angle and the horizontal one as a radius around the group's center. The mapped points then
 * become a straight polyline, or a spline that _visualizeSpline builds from computed coefficients.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianTrendlineVisualizer
    {
        /// <summary>
        /// Visualize cartesian trendline.
        /// </summary>
        public static IPolylineShape _visualize(ICartesianGroupView groupView, System.Collections.Generic.List<double> xs, System.Collections.Generic.List<double> ys, bool? useSpline = null)
        {
            if (xs == null)
            {
                return null;
            }
            // Points pair up by index, so lists of different lengths are rejected rather than
            // truncated.
            if (ys == null || xs.Count != ys.Count)
            {
                return null;
            }
            var newXs = new System.Collections.Generic.List<double>();
            var newYs = new System.Collections.Generic.List<double>();

            var horizontalAxisView = groupView._horizontalAxisView();
            var verticalAxisView = groupView._verticalAxisView();

            // With swapped axes, the lists trade places instead of the axis views, so the
            // horizontal scale still reads from xs.
            if (groupView._getCartesianPlotView()._swapAxes())
            {
                var swap = xs;
                xs = ys;
                ys = swap;
            }

            var axisMode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
            {
                for (var i = 0; i < xs.Count; i++)
                {
                    var yt = verticalAxisView._scaleModel._value(ys[i]);
                    var xt = horizontalAxisView._scaleModel._value(xs[i]);
                    if (!yt.HasValue || !xt.HasValue)
                    {
                        continue;
                    }

                    // Polar placement: for example, a scaled radius of 10 and an angle of 0 gives
                    // the point (cx + 10, cy).
                    newXs.push(xt.Value * Math.cos(yt) + groupView._cx());
                    newYs.push(xt.Value * Math.sin(yt) + groupView._cy());
                }
            }
            else
            {
                for (var i = 0; i < xs.Count; i++)
                {
                    var xt = horizontalAxisView._scaleModel._value(xs[i]);
                    var yt = verticalAxisView._scaleModel._value(ys[i]);
                    if (!xt.HasValue || !yt.HasValue)
                    {
                        continue;
                    }

                    newXs.push(xt.Value);
                    newYs.push(yt.Value);
                }
            }

            // A null useSpline always yields a polyline; true always yields a spline; false still
            // yields a spline below 200 points, e.g. 150 points gives a spline and 250 gives a
            // polyline.
            if (useSpline.HasValue && (useSpline.Value || newXs.Count < 200))
            {
                return _visualizeSpline(newXs, newYs);
            }

            var points = new System.Collections.Generic.List<IPoint>();
            for (var i = 0; i < newXs.Count; i++)
            {
                points.push(new Point(newXs[i], newYs[i]));
            }
            return new _PolylineShape(points, null);
        }

        private static IPolylineShape _visualizeSpline(System.Collections.Generic.List<double> xs, System.Collections.Generic.List<double> ys)
        {
            var firstCoefficients = new System.Collections.Generic.List<IPoint>();
            var secondCoefficients = new System.Collections.Generic.List<IPoint>();
            var thirdCoefficients = new System.Collections.Generic.List<IPoint>();
            var fourthCoefficients = new System.Collections.Generic.List<IPoint>();
            // The four coefficient lists start empty and are filled by this call, so it must run
            // before the shape is constructed from them.
            _SplineCurveShape._calculateCoefficients(xs, ys, firstCoefficients, secondCoefficients, thirdCoefficients, fourthCoefficients, null, null);
            return new _SplineCurveShape(xs, ys, firstCoefficients, secondCoefficients, thirdCoefficients, fourthCoefficients, null);
        }
    }
}
