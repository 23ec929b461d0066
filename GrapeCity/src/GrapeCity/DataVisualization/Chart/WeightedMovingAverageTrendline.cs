/*
 * Computes a weighted moving average where, inside each window of period points, weights run from
 * 1 to period with the newest point weighted most.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class WeightedMovingAverageTrendline: MovingAverageTrendline
    {
        public WeightedMovingAverageTrendline(double? period): base(period){}

        override public IPolyline _calc(List<double> xs, List<double> ys)
        {
            if (xs == null || ys == null || xs.Count != ys.Count || xs.Count == 0)
            {
                return new _Polyline(new List<double>(), new List<double>());
            }

            var period = this.period.Value;
            if(period > xs.Count - 1)
            {
                period = xs.Count - 1;
            }

            // The negated test also rejects a NaN period.
            if (!(period > 0))
            {
                return new _Polyline(new List<double>(), new List<double>());
            }

            var sum = 0.0;
            var preSum = 0.0;

			for (var i = 0; i < period; i++)
			{
				var weight = i + 1;
				sum += weight * ys[i];
				preSum += ys[i];
			}

            // Sum of the weights 1..period, the divisor for every output point.
            var tmpSum = period * (period + 1) / 2;
            var xs2 = new List<double>() { xs[(int)period - 1] };
            var ys2 = new List<double>() { sum / tmpSum };

			for (var i = (int)period; i < xs.Count; i++)
			{
				// Sliding by one lowers every kept weight by one (subtracting the old plain sum)
				// and gives the new y weight period; ys [1,2,3] with period 2 give 5/3, then 8/3.
				sum += period * ys[i] - preSum;
				preSum += ys[i] - ys[(int)(i - period)];
				xs2.push(xs[i]);
				ys2.push(sum / (period * (period + 1) / 2));
			}

			return new _Polyline(xs2, ys2);
        }
    }
}
