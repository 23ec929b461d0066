/*
 * Smooths y values with an exponential moving average and returns a polyline with one point per
 * input, keeping the first point unchanged. The smoothing weight is taken from the number of
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class ExponentialMovingAverageTrendline : MovingAverageTrendline
    {
        public ExponentialMovingAverageTrendline() : base(null) { }

        public override IPolyline _calc(List<double> xs, List<double> ys)
        {
            if (xs == null) return new _Polyline(new List<double>(), new List<double>());
            if (ys == null) return new _Polyline(new List<double>(), new List<double>());
            if (xs.Count != ys.Count) return new _Polyline(new List<double>(), new List<double>());

            // With 3 points alpha is 0.5, so ys 2,4,6 become 2, 3 and 4.5; more points give each
            // new value less weight.
            var alpha = 2d / (xs.Count + 1);

            if (xs.Count == 0) return new _Polyline(new List<double>(), new List<double>());

            var xs1 = new List<double> { xs[0] };
            var ys1 = new List<double> { ys[0] };

            var total = ys[0];
            var i = 1;
            while (i < xs.Count)
            {
                {
                    total = (alpha * ys[i]) + ((1 - alpha) * total);
                    xs1.push(xs[i]);
                    ys1.push(total);
                    i++;
                }
            }

            return new _Polyline(xs1, ys1);
        }
    }
}
