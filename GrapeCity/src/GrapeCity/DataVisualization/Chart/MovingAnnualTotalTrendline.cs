/*
 * Computes a running total over a sliding window of period points, producing one polyline point
 * per window, placed at the x of that window's last point.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class MovingAnnualTotalTrendline: MovingAverageTrendline
    {
        public MovingAnnualTotalTrendline(double? period): base(period){}

        override public IPolyline _calc(List<double> xs, List<double> ys)
        {
            if (xs == null || ys == null || xs.Count != ys.Count || xs.Count == 0)
            {
                return new _Polyline(new List<double>(), new List<double>());
            }

            var period = this.period.Value;
            // Period is capped at count minus one, so a single point gives period 0 and an empty
            // line, and 3 points with period 5 use period 2.
            if(period > xs.Count - 1)
            {
                period = xs.Count - 1;
            }

            if(period <= 0)
            {
                return new _Polyline(new List<double>(), new List<double>());
            }

            var xs2 = new List<double>(){xs[(int)period - 1]};
            var ys2 = new List<double>(){calcMA(ys, period)};
            var sum = ys2[0];

            // Each step adds the newest y and drops the one leaving the window; ys [1,2,3,4] with
            // period 2 give totals 3, 5, 7.
            for(var i = (int)period; i < xs.Count; i++)
            {
                xs2.push(xs[i]);
                sum += ys[i] - ys[(int)(i - period)];
                ys2.push(sum);
            }

            return new _Polyline(xs2, ys2);
        }

        private double calcMA(List<double> a, double b)
        {
			var sum = 0.0;
			for(var i = 0; i < b; i++)
			{
				sum += a[i];
			}
			return sum;
		}
    }
}
