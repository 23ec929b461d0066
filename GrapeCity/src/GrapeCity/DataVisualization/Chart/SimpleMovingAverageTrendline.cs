/*
 * Computes a simple moving average of ys over a sliding window of period points, emitting each
 * average at the x of the window's last point.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class SimpleMovingAverageTrendline: MovingAverageTrendline
    {
        public SimpleMovingAverageTrendline(double? period): base(period){}

        override public IPolyline _calc(List<double> xs, List<double> ys)
        {
            if (xs == null || ys == null || xs.Count != ys.Count || xs.Count == 0)
            {
                return new _Polyline(new List<double>(), new List<double>());
            }

            var period = this.period.Value;
            // Capping at count minus one means a single point yields period 0 and an empty
            // polyline.
            if(period > xs.Count - 1)
            {
                period = xs.Count - 1;
            }


            if(period <= 0)
            {
                return new _Polyline(new List<double>(), new List<double>());
            }

            var xs2 = new List<double>(){xs[(int)period - 1]};
            var ys2 = new List<double>(){calcSMA(ys, period)};
            var sum = ys2[0];

            // Each step shifts the previous average by the difference of the new and dropped
            // values divided by period; ys [2,4,6] with period 2 give 3, then 5.
            for(var i = (int)period; i < xs.Count; i++)
            {
                xs2.push(xs[i]);
                sum += (ys[i] - ys[(int)(i - period)]) / period; // subtract old and add new and then divid period
                ys2.push(sum);
            }

            return new _Polyline(xs2, ys2);
        }

        private double calcSMA(List<double> a, double b)
        {
			var sum = 0.0;
			for(var i = 0; i < b; i++)
			{
				sum += a[i];
			}
			return sum / b;
		}
    }
}
