/*
 * Builds a polyline through the given points and, when a function is supplied, adds
 * function-evaluated points between neighbouring x values so the total approaches maxNum. With a
 * positive log base the added points are evenly spaced in log space, and only points with positive
 * y are kept.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class FunctionalSimpleInterpolator : IPointInterpolator
    {
        readonly IFunction func;
        readonly double maxNum;
        readonly double? logBase;
        public FunctionalSimpleInterpolator(IFunction ifunction, double maxNum, double? logBase = null)
        {
            this.func = ifunction;
            this.maxNum = maxNum;
            // A null, zero or negative base leaves logBase null, which turns off all log handling
            // below.
            if (logBase > 0)
                this.logBase = logBase;
            else
                this.logBase = null;
        }

        private double logX(double x)
        {
            if (logBase != null)
            {
                return Math.log(x) / Math.log(logBase.Value);
            }
            return x;
        }
        public IPolyline interpolate(List<double> xsArg, List<double> ysArg)
        {
            var xs = xsArg;
            var ys = ysArg;
            if (this.logBase != null)
            {
                // Both lists are filtered by the same y > 0 test, so each x stays paired with its
                // y.
                xs = xsArg.filter((a, q) => ysArg.get(q) > 0);
                ys = ysArg.filter(a => a > 0);
            }
            if (func == null) return new _Polyline(xs, ys);
            if (xs.Count > maxNum) return new _Polyline(xs, ys);
            if (xs.Count == 0) return new _Polyline(new System.Collections.Generic.List<double>(), new System.Collections.Generic.List<double>());

            var xsNew = new List<double>();
            var ysNew = new List<double>();
            // Example: xs = [0, 1, 3], maxNum = 9 and no log base give resCount 6 and diff 3, so
            // delta is always 0.5; segment 0..1 gets power 2 and adds 0.5, and segment 1..3 gets
            // power 4 and adds 1.5, 2 and 2.5.
            double resCount = maxNum - xs.Count;
            double diff = this.logX(xs[xs.Count - 1]) - this.logX(xs[0]);
            for (int i = 0; i < xs.Count; i++)
            {
                xsNew.push(xs[i]);
                ysNew.push(ys[i]);
                if (i < xs.Count - 1)
                {
                    // Any decreasing x makes the whole result empty rather than partly built.
                    if (xs[i] > xs[i + 1]) return new _Polyline(new System.Collections.Generic.List<double>(), new System.Collections.Generic.List<double>());
                    if (xs[i] == xs[i + 1]) continue;
                    if (this.logBase != null && xs[i] <= 0) continue;
                    double h = this.logX(xs[i + 1]) - this.logX(xs[i]);
                    double power = h * resCount / diff;
                    double delta = h / power;
                    for (double j = 1; j < power; j++)
                    {
                        var val = j * delta + this.logX(xs[i]);
                        if (this.logBase != null)
                        {
                            // Maps the log-space position back to a real x before the function is
                            // evaluated.
                            val = Math.pow(this.logBase.Value, val);
                        }
                        xsNew.push(val);
                        ysNew.push(func.y(val).Value);
                    }
                }
            }
            return new _Polyline(xsNew, ysNew);
        }
    }
}
