/*
 * Draws a chart function as a polyline by keeping every given point and inserting function
 * evaluations between each pair of consecutive x values. The sampling step comes from the x axis:
 * `_interpolate` reads the axis range and scale type, picks `_getPolarStep` for polygonal or
 * radial plots and `_getStep` otherwise, and both turn plot size per axis unit into a step of
 * about `StepFactor` plot units. `maxNum` caps how many samples one axis interval may get.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class CartesianFunctionalPointInterpolator : IPointInterpolator
    {
        private readonly IFunction ifunction;
        private readonly ICartesianGroupView groupView;
        private const double StepFactor = 1.5;
        private readonly double maxNum;

        /// <summary>
        /// A missing `maxNum`, or any value not above 1 (NaN included), falls back to 500, so the
        /// stored cap is always above 1.
        /// </summary>
        public CartesianFunctionalPointInterpolator(IFunction ifunction, ICartesianGroupView groupView, double? maxNum = null)
        {
            this.ifunction = ifunction;
            this.groupView = groupView;
            if (!maxNum.HasValue || !(maxNum.Value > 1))
            {
                this.maxNum = 500;
                return;
            }
            this.maxNum = maxNum.Value;
        }

        private double _logBase(double logBase, double value)
        {
            return Math.log(value) / Math.log(logBase);
        }

        /// <summary>
        /// Without both a group view and a function there is nothing to sample, so the input points
        /// are returned unchanged.
        /// </summary>
        public IPolyline interpolate(List<double> xs, List<double> ys)
        {
            if (this.groupView != null && this.ifunction != null)
            {
                return this._interpolate(this.groupView, xs, ys);
            }

            return new _Polyline(xs, ys);
        }

        private IPolyline _interpolate(ICartesianGroupView groupView, List<double> xs, List<double> ys)
        {
            var xValues = new List<double>();
            var yValues = new List<double>();

            IAxisView xAxisView = groupView._xAxisView();
            // A missing axis bound counts as 0. On a log scale the interval is measured in
            // exponents, so it matches the log-space loop below.
            double xAxisAMax = xAxisView._scaleModel._maximum ?? 0;
            double xAxisAMin = xAxisView._scaleModel._minimum ?? 0;
            double axisInterval = xAxisAMax - xAxisAMin;
            bool isLogarithmic = xAxisView._scaleModel._scale is ILogAxisScale;
            double xaxisLogbase = xAxisView._getDefinition()._option.logBase;

            if (isLogarithmic)
            {
                axisInterval = this._logBase(xaxisLogbase, xAxisAMax) - this._logBase(xaxisLogbase, xAxisAMin);
            }

            double step;
            AxisMode axisMode = groupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
            if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
            {
                step = this._getPolarStep(groupView, axisInterval).Value;
            }
            else
            {
                step = this._getStep(xAxisView, axisInterval);
            }

            int count = xs.Count;
            for (int i = 0; i < count; i++)
            {
                xValues.Add(xs[i]);
                yValues.Add(ys[i]);

                if (!(i < count - 1))
                {
                    continue;
                }
                // The x values must not decrease. One backward pair discards every point and
                // yields an empty polyline. Equal neighbours have no gap to fill.
                if (xs[i] > xs[i + 1])
                {
                    return new _Polyline(new List<double>(), new List<double>());
                }
                if (xs[i] == xs[i + 1])
                {
                    continue;
                }

                double sweep = step;
                // On an unswapped radial axis the step shrinks linearly along the series: twice
                // the base step at the first point, falling toward a third of it at the end. With
                // step 0.3, the point at i=2 of 4 gets -0.5·0.5+0.6 = 0.35.
                if (xAxisView is IRadialAxisView && !groupView._getCartesianPlotView()._swapAxes())
                {
                    sweep = this._scaleStep(step, (double)i / count);
                }
                // A step that is not positive cannot advance, so that gap is left unsampled.
                if (!(sweep > 0d))
                {
                    continue;
                }

                if (isLogarithmic)
                {
                    // A non-positive x has no logarithm, so that gap is left unsampled. Samples
                    // are evenly spaced in exponent and mapped back with a power.
                    if (xs[i] <= 0)
                    {
                        continue;
                    }
                    double end = this._logBase(xaxisLogbase, xs[i + 1]);
                    double start = this._logBase(xaxisLogbase, xs[i]);
                    for (double value = sweep + start; value < end; value += sweep)
                    {
                        double xValue = Math.pow(xaxisLogbase, value);
                        xValues.Add(xValue);
                        yValues.Add(this.ifunction.Evaluate(xValue).Value);
                    }
                }
                else
                {
                    // Samples sit strictly inside the gap, so the original endpoints are not
                    // repeated.
                    for (double xValue = xs[i] + sweep; xValue < xs[i + 1]; xValue += sweep)
                    {
                        xValues.Add(xValue);
                        yValues.Add(this.ifunction.Evaluate(xValue).Value);
                    }
                }
            }

            return new _Polyline(xValues, yValues);
        }

        private double _scaleStep(double step, double ratio)
        {
            double slope = -5d * step / 3d;
            double offset = 2d * step;
            return slope * ratio + offset;
        }

        private double? _getPolarStep(ICartesianGroupView groupView, double interval)
        {
            if (groupView._getCartesianPlotView()._swapAxes())
            {
                IRadialAxisView verticalAxisView = groupView._verticalAxisView() as IRadialAxisView;
                double units = this._convertAxesIntervalUnitsToPolarPlotUnits((IAxisView)verticalAxisView, interval);
                return StepFactor / units;
            }

            // The constructor keeps `maxNum` above 1, so this branch takes a share of the
            // interval. An interval of 100 gives a step of 0.2.
            if (!(this.maxNum > 1d))
            {
                return null;
            }
            return interval / this.maxNum;
        }

        private double _getStep(IAxisView axisView, double interval)
        {
            double units = this._convertAxesIntervalUnitsToPolarPlotUnits(axisView, interval);
            // `units` is plot length per axis unit, so the step spans `StepFactor` plot units. A
            // 600-long axis over an interval of 100 gives units 6 and step 0.25, which is 400
            // samples. At length 1200 the step would be 0.125, or 800 samples, so the 500 cap
            // raises it to 0.2.
            double step = StepFactor / units;
            if (this.maxNum > 1d && interval / step > this.maxNum)
            {
                step = interval / this.maxNum;
            }
            return step;
        }

        private double _convertAxesIntervalUnitsToPolarPlotUnits(IAxisView xAxisView, double value)
        {
            // A circular axis is measured by arc length: |sweep| × radius. A negative radius is
            // treated as 1.
            if (xAxisView is _VerticalCircleAxisView)
            {
                var circleAxisView = xAxisView as _VerticalCircleAxisView;
                double radius = circleAxisView._radius;
                if (radius < 0d)
                {
                    radius = 1d;
                }
                return Math.abs(circleAxisView._sweep) * radius / value;
            }

            if (xAxisView is ILineAxisView)
            {
                return Math.abs(xAxisView._scaleModel._getRange()[1] - xAxisView._scaleModel._getRange()[0]) / value;
            }

            // Axes of any other kind get a fixed 10 plot units per axis unit.
            return 10d;
        }
    }
}
