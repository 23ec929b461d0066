/*
 * Builds the scale for a logarithmic axis, passing the option's log base to the scale. When a
 * numeric min or max is given, or either useActual flag is set, it returns a custom scale with
 * those bounds. Otherwise it returns a default log scale. Only a log policy is passed on; any
 * other policy becomes null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _LogAxisScaleBuilder : IAxisScaleBuilder
	{
		public static readonly _LogAxisScaleBuilder defaultLogAxisScaleBuilder = new _LogAxisScaleBuilder();

		public IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null)
		{
			var defineAxisMin = _defineAxisMin(option);
			var defineAxisMax = _defineAxisMax(option);
			var defineAxisUseActualMin = option.useActualMin;
			var defineAxisUseActualMax = option.useActualMax;
			var _logAxisScalePolicy = axisScalePolicy as ILogAxisScalePolicy;

			if (defineAxisMin != null || defineAxisMax != null || defineAxisUseActualMin || defineAxisUseActualMax)
			{
				// The useActual flags only pick this branch; just the bounds reach the custom
				// scale.
				return new _CustomLogAxisScale(option.logBase, defineAxisMin, defineAxisMax, _logAxisScalePolicy, majorTickValueModelBuilder);
			}
			else
			{
				return new _LogAxisScale(option.logBase, _logAxisScalePolicy, majorTickValueModelBuilder);
			}
		}

		/// <summary>
		/// A Date min yields null here. If nothing else is set, that null means the default log
		/// scale is built.
		/// </summary>
		private double? _defineAxisMin(IAxisOption a)
		{
			if (a.min == null)
			{
				return null;
			}

			if (a.min.type == ValueOptionType.Date)
			{
				return null;
			}

			if (a.min.type == ValueOptionType.Value)
			{
				return a.min.value;
			}

			return null;
		}

		private double? _defineAxisMax(IAxisOption a)
		{
			if (a.max == null)
			{
				return null;
			}

			if (a.max.type == ValueOptionType.Date)
			{
				return null;
			}

			if (a.max.type == ValueOptionType.Value)
			{
				return a.max.value;
			}

			return null;
		}
	}
}
