/*
 * Builds a cumulative moving average line from paired x and y lists. The first output point
 * averages the first period y values, and each later point folds one more value into a running
 * mean of everything seen so far. MovingAverageTrendline holds the period, which reads as 2 until
 * a value above 1 is set, and _calc returns the result as a polyline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
    public class CumulativeMovingAverageTrendline : MovingAverageTrendline
    {
        public CumulativeMovingAverageTrendline(double? period) : base(period) { }

        public override IPolyline _calc(List<double> xs, List<double> ys)
        {
            if (xs == null) return new _Polyline(new List<double>(), new List<double>());
            if (ys == null) return new _Polyline(new List<double>(), new List<double>());
            if (xs.Count != ys.Count) return new _Polyline(new List<double>(), new List<double>());

            if (xs.Count == 0) return new _Polyline(new List<double>(), new List<double>());

            // The period is capped at count minus one. A single point drops it to zero and yields
            // an empty line, and with 3 points and period 5 the first output sits at xs[1].
            double period = this.period.Value;
            if (period > xs.Count - 1)
            {
                period = xs.Count - 1;
            }
            if (period <= 0) return new _Polyline(new List<double>(), new List<double>());

            var xs1 = new List<double> { xs.get(period - 1) };
            var ys1 = new List<double> { this.calcCumulativeAverage(ys, period) };
            var total = ys1[0];
            // Incremental mean: for ys 2,4,6,8 and period 2, the seed is 3, then 3+(6-3)/3=4 and
            // 4+(8-4)/4=5, each being the mean of all values up to j.
            var j = period;
            while (j < xs.Count)
            {
                xs1.push(xs.get(j));
                total += (ys.get(j) - total) / (j + 1);
                ys1.push(total);
                j++;
            }

            return new _Polyline(xs1, ys1);
        }

        private double calcCumulativeAverage(List<double> list, double count)
        {
            var sum = 0d;
            var i = 0;
            while (i < count)
            {
                sum += list[i];
                i++;
            }
            return sum / count;
        }
    }

    public abstract class MovingAverageTrendline : DiscretePointTrendline
    {
        private double? _period;

        public double? period
        {
            get
            {
                if (this._period == null) return 2;
                return this._period;
            }
            set { this.setPeriod(value); }
        }

        public MovingAverageTrendline(double? period)
        {
            this.setPeriod(period);
        }

        private void setPeriod(double? period)
        {
            if (isNaN(period)) return;
            if (period == null) return;

            // NaN, null and values of 1 or less leave the previous period in place, so a later bad
            // value does not clear a valid one.
            if (period > 1)
            {
                this._period = period;
            }
        }
    }
}
