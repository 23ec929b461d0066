using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Used to build log axis scale.
    /// </summary>
    public class _LogAxisScaleBuilder : IAxisScaleBuilder
    {
        /// <summary>
        /// Default log axis scale builder.
        /// </summary>
        public static readonly _LogAxisScaleBuilder defaultLogAxisScaleBuilder = new _LogAxisScaleBuilder();

        /// <summary>
        /// Build an axis scale with specified parameters.
        /// </summary>
        /// <param name="option">Axis options.</param>
        /// <param name="majorTickValueModelBuilder">Build major tick value model.</param>
        /// <param name="axisScalePolicy">Axis scale policy for current axis state.</param>
        /// <param name="dataTicksChangeCallBack">Axis scale data ticks updated callback.</param>
        /// <returns>Axis scale.</returns>
        public IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null)
        {
            // Unlike the linear builder, only Value bounds count here. A Date bound is treated as
            // unset.
            double? optionMin = _optionMin(option);
            double? optionMax = _optionMax(option);
            // A policy that is not ILogAxisScalePolicy becomes null.
            ILogAxisScalePolicy axisScalePolicyModel = axisScalePolicy as ILogAxisScalePolicy;
            bool useActualMin = option.useActualMin;
            bool useActualMax = option.useActualMax;
            // A useActual flag alone still selects the custom scale, even though the flags
            // themselves are not passed to it. In that case both bounds may be null.
            if (optionMin.HasValue || optionMax.HasValue || useActualMin || useActualMax)
            {
                // option.logBase is passed through as is. This builder does not check whether it
                // is a usable base, such as one greater than zero and not equal to 1.
                return new _CustomLogAxisScale(option.logBase, optionMin, optionMax, axisScalePolicyModel, majorTickValueModelBuilder);
            }
            else
            {
                return new _LogAxisScale(option.logBase, axisScalePolicyModel, majorTickValueModelBuilder);
            }
        }


        private double? _optionMin(IAxisOption option)
        {
            if (option.min == null)
            {
                return null;
            }

            // Bounds whose type is not Value, including Date, leave the minimum unset.
            switch (option.min.type)
            {
                case ValueOptionType.Number:
                    return new double?(option.min.value);
                default:
                    return null;
            }
        }

        private double? _optionMax(IAxisOption option)
        {
            if (option.max == null)
            {
                return null;
            }

            // Mirrors _optionMin for the upper bound.
            switch (option.max.type)
            {
                case ValueOptionType.Number:
                    return new double?(option.max.value);
                default:
                    return null;
            }
        }
    }
}
