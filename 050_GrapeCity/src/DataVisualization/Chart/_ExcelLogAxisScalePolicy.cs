/*
 * Widens a logarithmic axis range to include 1 and builds major and minor tick values by stepping
 * multiplicatively from the minimum; the shared instance also acts as its own builder for
 * logarithmic scales.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using G = GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExcelLogAxisScalePolicy : _BaseLogAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface
	{
		public static readonly _ExcelLogAxisScalePolicy _excelLogAxisScalePolicy = new _ExcelLogAxisScalePolicy();

		public override IDataDomain calculateMinMax(double? min, double? max)
		{
			if (!min.HasValue && !max.HasValue)
			{
				min = 1;
				max = 1;
			}

			// Equal bounds such as 5 and 5 become 1 and 5.
			if (min == max)
			{
				min = G.Math.min(1, min);
				max = G.Math.max(1, max);
			}

			// Otherwise the range is stretched toward 1, e.g. 0.2..0.5 becomes 0.2..1.
			if (min.HasValue && min.Value > 1)
			{
				min = 1;
			}
			else if (!max.HasValue)
			{
				max = 1;
			}
			else if (max.Value < 1)
			{
				max = 1;
			}

			return new _DataDomain(min, max);
		}

		public override List<double> generateMajorTicks(double min, double max, double logBase, double majorUnit)
		{
			List<double> ticks = new List<double>();
			double u = logBase;
			// A custom unit counts only if it is at least the base and not 1.
			if (!Double.IsNaN(majorUnit) && majorUnit > 0 && majorUnit != 1 && majorUnit >= logBase)
			{
				u = majorUnit;
			}

			// Min 1, max 1000, base 10 gives 1, 10, 100, 1000; a step of exactly 1 yields no
			// ticks.
			if (u > 1)
			{
				double v = min;
				while (v <= max)
				{
					G.ArrayExtension.push(ticks, v);
					v *= u;
				}
			}
			else if (u < 1)
			{
				double v = min;
				while (v <= max)
				{
					G.ArrayExtension.push(ticks, v);
					v /= u;
				}
				// Dividing by a step below 1 grows the value, so reversing gives descending order.
				G.ArrayExtension.reverse(ticks);
			}

			return ticks;
		}

		public override List<double> generateMinorTicks(double min, double max, double logBase, double minorUnit)
		{
			List<double> ticks = new List<double>();
			double a = logBase;
			if (!double.IsNaN(minorUnit) && minorUnit > 0 && minorUnit != 1 && minorUnit >= logBase)
			{
				a = minorUnit;
			}

			if (logBase > 1)
			{
				double limit = G.Math.pow(logBase, 2);
				while (a > limit)
				{
					a /= logBase;
				}

				// Each pass adds k times i for integers k below the base, kept in range: min 1,
				// max 100, base 10 gives 1..9, 10..90, then 100.
				double i = min / logBase * a;
				while (i <= max)
				{
					for (int k = 1; k < logBase; k++)
					{
						double tick = k * i;
						if (tick >= min && tick <= max)
						{
							G.ArrayExtension.push(ticks, tick);
						}
					}

					i *= a;
				}
			}

			return ticks;
		}

		public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType)
		{
			if (scaleType == ValueScaleType.Logarithmic)
				return this;
			return null;
		}

		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IAxisScalePolicyBuilder")
				return this;
			return base.queryInterface(name);
		}
	}
}
