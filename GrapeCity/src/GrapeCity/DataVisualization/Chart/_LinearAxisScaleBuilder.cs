using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Used to build linear axis scale.
    /// </summary>
    public class _LinearAxisScaleBuilder : IAxisScaleBuilder
    {
        /// <summary>
        /// Default linear axis scale builder.
        /// </summary>
        public static readonly _LinearAxisScaleBuilder defaultLinearAxisScaleBuilder = new _LinearAxisScaleBuilder();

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
            // Both bounds are null unless the user fixed a Value or Date bound.
            double? optionMin = _optionMin(option);
            double? optionMax = _optionMax(option);
            // A policy that is not ILinearAxisScalePolicy, or a null policy, becomes null here and
            // is passed on as null.
            ILinearAxisScalePolicy axisScalePolicyModel = axisScalePolicy as ILinearAxisScalePolicy;
            bool useActualMin = option.useActualMin;
            bool useActualMax = option.useActualMax;
            // Any fixed bound or either useActual flag selects the custom scale. Only when all
            // four are unset is the plain automatic scale built.
            if (optionMin.HasValue || optionMax.HasValue || useActualMin || useActualMax)
            {
                // Only the linear custom scale receives the useActual flags. The callback
                // parameter is ignored by this builder.
                return new _CustomLinearAxisScale(optionMin, optionMax, useActualMin, useActualMax, axisScalePolicyModel, majorTickValueModelBuilder);
            }
            else
            {
                return new _LinearAxisScale(axisScalePolicyModel, majorTickValueModelBuilder);
            }
        }

        private double? _optionMin(IAxisOption option)
        {
            if (option.min == null)
            {
                return null;
            }

            // Date bounds are read as their numeric value, so a date axis scaled linearly can be
            // limited by dates. Any other option type leaves that bound unset.
            switch (option.min.type)
            {
                case ValueOptionType.Number:
                case ValueOptionType.Date:
                    return new double?(option.min.value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors _optionMin for the upper bound.
        /// </summary>
        private double? _optionMax(IAxisOption option)
        {
            if (option.max == null)
            {
                return null;
            }

            switch (option.max.type)
            {
                case ValueOptionType.Number:
                case ValueOptionType.Date:
                    return new double?(option.max.value);
                default:
                    return null;
            }
        }
    }
}
