/*
 * Linear axis scale that honours user-fixed minimum and maximum values and the use-actual flags by
 * hooking into the base scale's steps. _fixSameMinMax sets _useSingleTick, which later changes how
 * the major unit and the nice min and max are computed, so it must run before those hooks; min/max
 * calculation and tick generation are handed to the policy.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.TypeScript;
	using System;
	using System.Collections.Generic;

	public class _CustomLinearAxisScale : _LinearAxisScale
	{
		public _CustomLinearAxisScale(double? minValue, double? maxValue, bool useActualMin, bool useActualMax, ILinearAxisScalePolicy policy, ITickValueModelBuilder majorTickValueModelBuilder)
			: base(policy, majorTickValueModelBuilder)
		{
			this._useSingleTick = false;
			this.___minValue = minValue;
			this.___maxValue = maxValue;
			this.___useActualMin = useActualMin;
			this.___useActualMax = useActualMax;
		}

		private readonly double? ___minValue;
		private readonly double? ___maxValue;
		private readonly bool ___useActualMin;
		private readonly bool ___useActualMax;
		private bool _useSingleTick;
		protected override bool _fixSameMinMax()
		{
			// When the base reports the single-tick case, any bound the user fixed overrides what
			// the base chose.
			this._useSingleTick = base._fixSameMinMax();
			if (this._useSingleTick)
			{
				if (this.___minValue.HasValue)
				{
					this.___min = this.___minValue.Value;
				}
				if (this.___maxValue.HasValue)
				{
					this.___max = this.___maxValue.Value;
				}
			}

			return this._useSingleTick;
		}

		protected override double _calculateMajorUnit(double actualRange, double tickNumber)
		{
			if (this._useSingleTick)
			{
				double exponent = 0;
				// Rounds tickNumber down to 1, 2 or 5 times a power of ten; for example, 37 gives
				// exponent 1 and 3 after flooring, which becomes 2 × 10 = 20. Values below 1 pass
				// through unchanged.
				while (tickNumber >= 10)
				{
					exponent++;
					tickNumber = TypeScript.Math.floor(new double?(tickNumber / 10));
				}

				if (tickNumber >= 5)
				{
					tickNumber = 5 * TypeScript.Math.pow(new double?((double)10), new double?(exponent));
				}
				else if (tickNumber >= 2)
				{
					tickNumber = 2 * TypeScript.Math.pow(new double?((double)10), new double?(exponent));
				}
				else if (tickNumber >= 1)
				{
					tickNumber = 1 * TypeScript.Math.pow(new double?((double)10), new double?(exponent));
				}
			}
			return base._calculateMajorUnit(actualRange, tickNumber);
		}

		protected override double _createNiceMinValue(double minValue, double unit)
		{
			// A fixed minimum, useActualMin or the single-tick case keeps the raw minimum instead
			// of snapping it to a unit multiple.
			if (this.___minValue.HasValue)
			{
				return minValue;
			}
			else if (this.___useActualMin)
			{
				return minValue;
			}
			else if (this._useSingleTick)
			{
				return minValue;
			}
			return base._createNiceMinValue(minValue, unit);
		}

		protected override double _createNiceMaxValue(double maxValue, double unit)
		{
			if (this.___maxValue.HasValue)
			{
				return maxValue;
			}
			else if (this.___useActualMax)
			{
				return maxValue;
			}
			else if (TypeScript.Functions.isNaN(this._getMajorUnit()) && this._useSingleTick)
			{
				return maxValue;
			}
			return base._createNiceMaxValue(maxValue, unit);
		}

		protected override void _calculateMinMax()
		{
			var axisMinMaxInfo = this._policy.calculateCustomMinMax(this.___min, this.___max, this.___minValue, this.___maxValue, this.___useActualMin, this.___useActualMax);
			this.___min = (double)axisMinMaxInfo._min;
			this.___max = (double)axisMinMaxInfo._max;
		}

		protected override List<double> _createTicks(double? min, double? max, double unit, double precision)
		{
			List<double> ticks = new List<double>();
			// Any null or NaN bound gives an empty tick list rather than calling the policy.
			if (min == null)
			{
				return ticks;
			}
			if (TypeScript.Functions.isNaN(min))
			{
				return ticks;
			}
			if (max == null)
			{
				return ticks;
			}
			if (TypeScript.Functions.isNaN(max))
			{
				return ticks;
			}

			ticks = this._policy.calculateTicks(min, max, unit, precision);
			return ticks;
		}
	}
}
