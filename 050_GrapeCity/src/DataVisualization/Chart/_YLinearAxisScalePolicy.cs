/*
 * Linear scale policy for Y axes; one shared instance, built by the static constructor, acts as
 * its own builder and widens the data range toward zero.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public class _YLinearAxisScalePolicy : _BaseLinearAxisScalePolicy, IAxisScalePolicyBuilder, IQueryInterface
	{
		public static readonly _YLinearAxisScalePolicy _yLinearAxisScalePolicy;
		public override IDataDomain calculateMinMax(double? min, double? max)
		{
			if (min == null && max == null)
			{
				min = 0;
				max = 0;
			}
			// Equal bounds would give a zero span, so zero is pulled in: 5 and 5 become 0 to 5.
			if (min == max)
			{
				min = GrapeCity.DataVisualization.TypeScript.Math.min(0, min);
				max = GrapeCity.DataVisualization.TypeScript.Math.max(0, max);
			}

			// The bound nearer zero moves out by two thirds of the span but never past zero: 30 to
			// 36 gives d 4 and 26 to 36; 10 to 40 gives d 20, and min -10 is clamped to 0.
			var d = ((max ?? 0) - (min ?? 0)) / 1.5;
			if (min > 0)
			{
				min = min - d;
				if (min < 0)
					min = 0;
			}
			else if (max < 0)
			{
				max = max + d;
				if (max > 0)
					max = 0;
			}

			return new _DataDomain(min, max);
		}
		public IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, GrapeCity.DataVisualization.Options.ValueScaleType scaleType)
		{
			do if (scaleType == GrapeCity.DataVisualization.Options.ValueScaleType.Linear && owner.axisType == GrapeCity.DataVisualization.Options.AxisType.Y) { return this; } while (false);

			return null;
		}
		public override IQueryInterface queryInterface(string name)
		{
			do if (name == "IAxisScalePolicyBuilder") { return this; } while (false);
			return base.queryInterface(name);
		}

		static _YLinearAxisScalePolicy()
		{
			_yLinearAxisScalePolicy = new _YLinearAxisScalePolicy();
		}
	}
}
