/*
 * Builds the scale for a linear axis from its options. When a min or max is given, or useActualMin
 * or useActualMax is set, it returns a custom scale that carries those bounds and flags. Otherwise
 * it returns a default linear scale. The policy is passed on only if it is a linear policy, so any
 * other policy is passed as null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _LinearAxisScaleBuilder : IAxisScaleBuilder
	{
		public static readonly _LinearAxisScaleBuilder defaultLinearAxisScaleBuilder = new _LinearAxisScaleBuilder();

		public IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null)
		{
			var defineAxisMin = _defineAxisMin(option);
			var defineAxisMax = _defineAxisMax(option);
			var defineAxisUseActualMin = option.useActualMin;
			var defineAxisUseActualMax = option.useActualMax;
			var linearAxisScalePolicy = axisScalePolicy as ILinearAxisScalePolicy;

			if (defineAxisMin != null || defineAxisMax != null || defineAxisUseActualMin || defineAxisUseActualMax)
			{
				return new _CustomLinearAxisScale(defineAxisMin, defineAxisMax, defineAxisUseActualMin, defineAxisUseActualMax, linearAxisScalePolicy, majorTickValueModelBuilder);
			}
			else
			{
				return new _LinearAxisScale(linearAxisScalePolicy, majorTickValueModelBuilder);
			}
		}

		/// <summary>
		/// Date and plain value bounds are both taken as the same number, so a Date min of 5
		/// becomes a bound of 5. Any other option type gives no bound.
		/// </summary>
		private double? _defineAxisMin(IAxisOption a)
		{
			if (a.min == null)
			{
				return null;
			}

			if (a.min.type == ValueOptionType.Date)
			{
				return a.min.value;
			}

			if(a.min.type == ValueOptionType.Value)
			{
				return a.min.value;
			}

			return null;
		}

		/// <summary>
		/// Same rule as the min: Date and Value types both give their numeric value, and anything
		/// else gives null.
		/// </summary>
		private double? _defineAxisMax(IAxisOption a)
		{
			if (a.max == null)
			{
				return null;
			}

			if (a.max.type == ValueOptionType.Date)
			{
				return a.max.value;
			}

			if (a.max.type == ValueOptionType.Value)
			{
				return a.max.value;
			}

			return null;
		}
	}
}
