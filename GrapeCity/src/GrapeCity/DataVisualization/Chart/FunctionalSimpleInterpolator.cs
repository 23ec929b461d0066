/*
 * Builds a polyline from sample points and, when a function is set, adds points evaluated from
 * that function between neighbouring x values. The extra points, up to about maxNum minus the
 * sample count, are shared among segments in proportion to each segment's width. That width is
 * measured in log space when a positive log base is given.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class FunctionalSimpleInterpolator : IPointInterpolator
	{
		public FunctionalSimpleInterpolator(IFunction ifunction, double maxNum, double? logBase = null)
		{
			this.fun = ifunction;
			this.maxNum = maxNum;

			if (logBase != null && logBase > 0)
			{
				this.logBase = logBase;
			}
			else
			{
				this.logBase = null;
			}
		}

		readonly private IFunction fun;
		readonly private double maxNum;
		readonly private double? logBase;

		private double logF(double a)
		{
			if (logBase != null)
			{
				return Math.log(a) / Math.log(logBase.Value);
			}
			return a;
		}

		public IPolyline interpolate(List<double> xsArg, List<double> ysArg)
		{
			List<double> xs;
			List<double> ys;
			if (logBase != null)
			{
				// Keeps only points with positive y, filtering xs by index so both lists stay
				// aligned.
				xs = xsArg.filter((a, b) => ysArg.get(b) > 0);
				ys = ysArg.filter(a => a > 0);
			}
			else
			{
				xs = xsArg;
				ys = ysArg;
			}
			if (fun == null)
			{
				return new _Polyline(xs, ys);
			}
			if (xs.Count > maxNum)
			{
				return new _Polyline(xs, ys);
			}
			if (xs.Count == 0) {
				return new _Polyline(new List<double>(), new List<double>());
			}
			List<double> xs2 = new List<double>();
			List<double> ys2 = new List<double>();
			var dis = maxNum - xs.Count;
			var totalD = logF(xs.get(xs.Count - 1)) - logF(xs.get(0));
			for (int i = 0; i < xs.Count; i++)
			{
				xs2.push(xs.get(i));
				ys2.push(ys.get(i));

				if (i >= xs.Count - 1) continue;

				// A descending x aborts with an empty polyline, and repeated x values add nothing.
				if (xs.get(i) > xs.get(i + 1))
				{
					return new _Polyline(new List<double>(), new List<double>());
				}

				if (xs.get(i) == xs.get(i + 1)) continue;

				if (logBase != null && xs.get(i) <= 0) continue;

				var d1 = logF(xs.get(i + 1)) - logF(xs.get(i));
				// Example: xs [0,10,30] with maxNum 10 gives dis 7 and totalD 30; segment 0–10
				// gets d2 ≈ 2.33 and a step of ≈ 4.29, so cur 1 and 2 insert x ≈ 4.29 and 8.57.
				var d2 = d1 * dis / totalD;
				var avgD = d1 / d2;
				double cur = 1;
				while (cur < d2)
				{
					var x = cur * avgD + logF(xs.get(i));
					if (logBase != null) x = Math.pow(logBase, x);
					xs2.push(x);
					ys2.push(fun.Evaluate(x).Value);
					cur++;
				}
			}
			return new _Polyline(xs2, ys2);
		}
	}
}
