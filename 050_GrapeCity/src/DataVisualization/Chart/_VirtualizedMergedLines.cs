/*
 * Fits regression lines to data and turns a chart function into a dense polyline for drawing.
 * _SimpleLinearRegression computes least-squares coefficients from x and y sums.
 * CartesianFunctionalPointInterpolator keeps every input point and, between each pair of
 * consecutive x values, samples the function at a step sized from the x axis's pixel span. Samples
 * are spaced about 1.5 pixels apart, and a cap limits how many steps fit across the axis range.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SimpleLinearRegression<T> : _AbstractLinearRegression<T> where T : _Linear
    {
        public _SimpleLinearRegression(T equation, System.Collections.Generic.List<double?> xs, System.Collections.Generic.List<double?> ys) : base(equation, xs, ys)
        {
        }

        /// <summary>
        /// Null entries in either list count as 0. ys must have at least as many entries as xs,
        /// because n comes from xs alone.
        /// </summary>
        protected override System.Collections.Generic.List<double> _regress(System.Collections.Generic.List<double?> xss, System.Collections.Generic.List<double?> yss)
        {
            var xs = ArrayExtension.map<double, double?>(xss, a => a != null ? (double) a : 0d);
            var y = ArrayExtension.map<double, double?>(yss, a => a != null ? (double) a : 0d);
            var n = xs.Count;
            var s_x = 0d;
            var s_y = 0d;
            var s_xx = 0d;
            var s_xy = 0d;
            for (var i = 0; i < n; i++)
            {
                s_x = s_x + xs[i];
                s_y = s_y + y[i];
                s_xx += xs[i] * xs[i];
                s_xy += xs[i] * y[i];
            }

            // With no fixed intercept, this is ordinary least squares returning [intercept,
            // slope]. For example, xs [1,2,3] and ys [2,4,6] give s_x=6, s_y=12, s_xx=14, s_xy=28,
            // so m=(84-72)/(42-36)=2 and b=(168-168)/6=0.
            if (_equation.intercept==null)
            {
                var m = (n * s_xy - s_x * s_y) / (n * s_xx - s_x * s_x);
                var b = (s_xx * s_y - s_x * s_xy) / (n * s_xx - s_x * s_x);

                // If m or b is NaN, return null
                if (Functions.isNaN(b) || Functions.isNaN(m))
                {
                    return null;
                }

                return new System.Collections.Generic.List<double> { b, m };
            }

            // With a fixed intercept c, only the slope is fitted: (Σxy − c·Σx)/Σxx. For example,
            // c=1, xs [1,2], ys [3,5] gives (13−3)/5=2. The result then holds one element instead
            // of two.
            var slope = (s_xy - (double) _equation.intercept * s_x) / s_xx;
            if (Functions.isNaN(slope))
            {
                return null;
            }

            var list = new System.Collections.Generic.List<double>();
            list.push(slope);
            return list;
        }
    }

    public class CartesianFunctionalPointInterpolator : IPointInterpolator
    {
        private readonly IFunction _ifunction;
        private readonly ICartesianGroupView _groupView;
        private const double c = 1.5;

        /// <summary>
        /// Upper bound on how many steps may span the whole axis range. The constructor keeps it
        /// above 1, defaulting to 500.
        /// </summary>
        private readonly double _maxScaleRatio;
        public CartesianFunctionalPointInterpolator(IFunction ifunction, ICartesianGroupView groupView, double? maxNum = null)
        {
            _ifunction = ifunction;
            _groupView = groupView;
            if (maxNum != null && (double) maxNum > 1)
            {
                _maxScaleRatio = (double) maxNum;
            }
            else
            {
                _maxScaleRatio = 500;
            }
        }

        /// <summary>
        /// Logarithm of b in base a, used to work in log-axis units.
        /// </summary>
        private double computeLogStepDelta(double a, double b)
        {
            return Math.log(b) / Math.log(a);
        }

        /// <summary>
        /// Returns an empty polyline if any x is smaller than the one before it. Points that share
        /// an x get no samples between them.
        /// </summary>
        public IPolyline interpolate(System.Collections.Generic.List<double> xs, System.Collections.Generic.List<double> ys)
        {
            if (_groupView == null || _ifunction == null)
            {
                return new _Polyline(xs, ys);
            }

            var view = _groupView;
            var interXs = new System.Collections.Generic.List<double>();
            var interYs = new System.Collections.Generic.List<double>();
            var xAxisView = view._xAxisView();
            var axisMax = xAxisView._scaleModel._maximum != null ? (double) xAxisView._scaleModel._maximum : 0;
            var axisMin = xAxisView._scaleModel._minimum != null ? (double) xAxisView._scaleModel._minimum : 0;
            var deltaX = axisMax - axisMin;
            var isLogAxis = (object) xAxisView._scaleModel._scale is ILogAxisScale;
            var logBase = xAxisView._getDefinition()._option.logBase;
            if (isLogAxis)
            {
                // On a log axis the span and the steps are measured in exponents of logBase, not
                // raw values.
                deltaX = computeLogStepDelta(logBase, axisMax) - computeLogStepDelta(logBase, axisMin);
            }

            var axisMode = view._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            double stepDelta;
            if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
            {
                stepDelta = (double) computeRadialStepDelta(view, deltaX);
            }
            else
            {
                stepDelta = computeStepDelta(xAxisView, deltaX);
            }

            double count = xs.Count;
            for (var i = 0; i < count; i++)
            {
                interXs.push(xs[i]);
                interYs.push(ys[i]);

                if (!(i < count - 1))
                {
                    continue;
                }

                if (xs[i] > xs[i + 1])
                {
                    return new _Polyline(new System.Collections.Generic.List<double>(),
                        new System.Collections.Generic.List<double>());
                }

                if (xs[i] == xs[i + 1])
                {
                    continue;
                }

                var currentStepDelta = stepDelta;
                // On an unswapped radial x axis, the step shrinks linearly with progress
                // t=i/count, from 2×step at the start toward step/3 at the end.
                if (xAxisView is IRadialAxisView && !view._getCartesianPlotView()._swapAxes())
                {
                    currentStepDelta = computeStepHeight(stepDelta, i / count);
                }

                if (isLogAxis)
                {
                    // The log of a non-positive value is undefined, so no samples are added after
                    // such a point.
                    if (xs[i] <= 0)
                    {
                        continue;
                    }

                    var maxLogValue = computeLogStepDelta(logBase, xs[i + 1]);
                    // Steps are taken in log space and mapped back with logBase^value. This spaces
                    // the samples evenly on screen.
                    for (var tmpVal = currentStepDelta + computeLogStepDelta(logBase, xs[i]); tmpVal < maxLogValue; tmpVal += currentStepDelta)
                    {
                        var tempVal = Math.pow(logBase, tmpVal);
                        interXs.push(tempVal);
                        interYs.push((double) _ifunction.y(tempVal));
                    }
                }
                else
                {
                    // Samples lie strictly between the two points, because the endpoints are
                    // pushed by the loop itself.
                    for (var preStepDelta = xs[i] + currentStepDelta; preStepDelta < xs[i + 1]; preStepDelta += currentStepDelta)
                    {
                        interXs.push(preStepDelta);
                        interYs.push((double) _ifunction.y(preStepDelta));
                    }
                }
            }

            return new _Polyline(interXs, interYs);
        }

        /// <summary>
        /// Computes a·(2 − 5b/3). For example, a=0.3 and b=0.5 give −0.5·0.5+0.6=0.35.
        /// </summary>
        private double computeStepHeight(double a, double b)
        {
            var val = -5 * a / 3;
            var tmp = 2 * a;
            return val * b + tmp;
        }

        /// <summary>
        /// With swapped axes, the step is 1.5 divided by the vertical radial axis's pixels per
        /// unit. Otherwise the span b is split into _maxScaleRatio steps.
        /// </summary>
        private double? computeRadialStepDelta(ICartesianGroupView a, double b)
        {
            if (a._getCartesianPlotView()._swapAxes())
            {
                var radialView = a._verticalAxisView() as IRadialAxisView;
                var radius = this.computePixelsPerUnit((IAxisView) radialView, b);
                return CartesianFunctionalPointInterpolator.c / radius;
            }

            if (this._maxScaleRatio > 1)
            {
                return b / this._maxScaleRatio;
            }

            return null;
        }

        /// <summary>
        /// The step is 1.5 divided by pixels per unit, enlarged when it would produce more than
        /// _maxScaleRatio steps. For example, b=100 over 400 pixels gives 0.375 (about 267 steps,
        /// kept). Over 1000 pixels it gives 0.15 (about 667 steps), which is raised to 100/500=0.2.
        /// </summary>
        private double computeStepDelta(IAxisView axisView, double b)
        {
            var pixelsPerUnit = this.computePixelsPerUnit(axisView, b);
            var step = CartesianFunctionalPointInterpolator.c / pixelsPerUnit;
            if (this._maxScaleRatio > 1 && b / step > this._maxScaleRatio)
            {
                step = b / this._maxScaleRatio;
            }

            return step;
        }

        /// <summary>
        /// Converts axis span b into pixels per data unit. A circle axis uses arc length, and a
        /// line axis uses the length of its pixel range.
        /// </summary>
        private double computePixelsPerUnit(IAxisView xAxisView, double b)
        {
            if (xAxisView is _VerticalCircleAxisView)
            {
                var aa = xAxisView as _VerticalCircleAxisView;
                var radius = aa._radius;
                // A negative radius is treated as 1 so the arc length stays positive.
                if (radius < 0)
                {
                    radius = 1;
                }

                return Math.abs(aa._sweep) * radius / b;
            }

            if (xAxisView is ILineAxisView)
            {
                return Math.abs(xAxisView._scaleModel._getRange()[1] - xAxisView._scaleModel._getRange()[0]) / b;
            }

            // Any other axis kind falls back to 10 pixels per unit.
            return 10;
        }
    }
}
