using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Used to build ordinal axis scale.
    /// </summary>
    public class _OrdinalAxisScaleBuilder : IAxisScaleBuilder
    {
        /// <summary>
        /// Default ordinal axis scale builder.
        /// </summary>
        public static readonly _OrdinalAxisScaleBuilder defaultOrdinalAxisScaleBuilder = new _OrdinalAxisScaleBuilder();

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
            // Only Value bounds are read. For an ordinal axis these are numbers on the category
            // scale, not category labels.
            double? optionMin = _optionMin(option);
            double? optionMax = _optionMax(option);
            // A policy that is not IOrdinalAxisScalePolicy becomes null.
            IOrdinalAxisScalePolicy axisScalePolicyModel = axisScalePolicy as IOrdinalAxisScalePolicy;
            bool useActualMin = option.useActualMin;
            bool useActualMax = option.useActualMax;
            // As with the other builders, a useActual flag alone is enough to choose the custom
            // scale, though the flags are not handed to it.
            if (optionMin.HasValue || optionMax.HasValue || useActualMin || useActualMax)
            {
                // Only ordinal scales receive dataTicksChangeCallBack, so they can report changes
                // to their data ticks. The other builders drop this callback.
                return new _CustomOrdinalAxisScale(optionMin, optionMax, axisScalePolicyModel, majorTickValueModelBuilder, dataTicksChangeCallBack);
            }
            else
            {
                return new _OrdinalAxisScale(axisScalePolicyModel, majorTickValueModelBuilder, dataTicksChangeCallBack);
            }
        }


        private double? _optionMin(IAxisOption option)
        {
            if (option.min == null)
            {
                return null;
            }

            // Any type other than Value leaves the minimum unset.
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
