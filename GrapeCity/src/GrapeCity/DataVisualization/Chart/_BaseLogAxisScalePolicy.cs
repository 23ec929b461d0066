/*
 * Supplies the range and tick arithmetic for a logarithmic axis. Data domains are built from raw
 * or custom bounds, widened to take in an origin, snapped outward to whole powers of the log base,
 * and filled with major ticks. calculateCustomMinMax builds on the overridable calculateMinMax, so
 * custom bounds are still applied last when a subclass changes that default.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _BaseLogAxisScalePolicy : ILogAxisScalePolicy, IAxisScalePolicy, IQueryInterface
	{
		public virtual IDataDomain calculateMinMax(double? min, double? max)
		{
			return new _DataDomain(min, max);
		}

		public IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax)
		{
			var dataDomain = calculateMinMax(min, max);
			if (customMin != null)
			{
				dataDomain._min = customMin;
			}
			if (customMax != null)
			{
				dataDomain._max = customMax;
			}
			return dataDomain;
		}

		public IDataDomain adjustMinMaxByOrigin(double min, double max, double origin)
		{
			// A NaN origin leaves the range as it is; otherwise only the side that the origin lies
			// outside of is moved.
			if (!Functions.isNaN(origin))
			{
				if (origin < min)
				{
					min = origin;
				}
				else if (origin > max)
				{
					max = origin;
				}
			}
			return new _DataDomain(min, max);
		}

		public double? calculateNiceMax(double max, double logBase)
		{
			var logBaseLog = Math.log(logBase);
			double n;
			if (logBase > 1)
			{
				// The 1e-9 nudge keeps exact powers from rounding up through float error: max 150
				// in base 10 gives ceil(2.18) = 3 and returns 1000, while max 100 stays 100.
				n = Math.ceil(Math.log(max) / logBaseLog - 1e-09);
				return Math.pow(logBase, n);
			}
			if (logBase < 1)
			{
				n = Math.floor(Math.log(max) / logBaseLog - 1e-09);
				if (max <= 1)
				{
					n = n < 0 ? 0 : n;
				}
				return Math.ceil(Math.pow(logBase, n));
			}
			// Only a base of exactly 1, or NaN, gets here, because neither comparison holds for
			// it.
			return null;
		}

		public double? calculateNiceMin(double min, double logBase)
		{
			var logBaseLog = Math.log(logBase);
			double n;
			double m;
			if (logBase > 1)
			{
				// For min 0.05 in base 10, floor(-1.30) = -2 returns 0.01.
				m = Math.floor(Math.log(min) / logBaseLog + 1e-09);
				return Math.pow(logBase, m);
			}
			if (logBase < 1)
			{
				n = Math.abs(Math.ceil(Math.log(min) / logBaseLog - 1e-09));
				return Math.pow(logBase, n);
			}
			return null;
		}

		public virtual List<double> generateMajorTicks(double min, double max, double logBase, double majorUnit)
		{
			var majorTicks = new List<double>();
			var logVal = Math.log(logBase);
			var minLog = (int)Math.floor(Math.log(min) / logVal);
			var maxLog = (int)Math.ceil(Math.log(max) / logVal);
			var tickBase = logBase;
			var b = true;
			// A positive major unit switches from per-decade ticks to plain powers of the unit,
			// and the unit is raised to at least the base.
			if (majorUnit > 0)
			{
				b = false;
				tickBase = majorUnit;
			}
			if (tickBase < logBase)
			{
				tickBase = logBase;
			}
			if (!b && tickBase > logBase)
			{
				var unitLog = Math.log(tickBase);
				minLog = (int)Math.floor(Math.log(min) / unitLog);
				maxLog = (int)Math.ceil(Math.log(max) / unitLog);
			}
			var step = 1;
			for (var logVal2 = minLog; logVal2 <= maxLog; logVal2 += step)
			{
				if (b)
				{
					var pow = Math.pow(logBase, logVal2);
					// In base 10 the bound k*10 < 9 admits only k = 0, so each decade adds just
					// its power, and unshifting puts each one first: a range of 1..1000 returns
					// 1000, 100, 10, 1.
					for (var k = 0; k * tickBase < logBase - 1; k++)
					{
						var rangeVal = pow * (1 + k * tickBase);
						if (rangeVal >= min && rangeVal <= max)
						{
							if (k == 0)
							{
								ArrayExtension.unshift(majorTicks, rangeVal);
							}
							else
							{
								ArrayExtension.push(majorTicks, rangeVal);
							}
						}
					}
				}
				else
				{
					var pow = Math.pow(tickBase, logVal2);
					// For example, a unit of 100 over 1..10000 returns 1, 100, 10000.
					if (pow >= min && pow <= max)
					{
						ArrayExtension.push(majorTicks, pow);
					}
				}
			}
			return majorTicks;
		}

		public virtual List<double> generateMinorTicks(double min, double max, double logBase, double minorUnit)
		{
			return new List<double>();
		}

		public IDataDomain calculateValueRange(double min, double max)
		{
			return new _DataDomain(min, max);
		}

		public virtual IQueryInterface queryInterface(string name)
		{
			if (name == "ILogAxisScalePolicy")
			{
				return this;
			}
			return null;
		}
	}
}
