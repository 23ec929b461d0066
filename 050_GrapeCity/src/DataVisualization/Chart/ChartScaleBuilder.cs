/*
 * Picks which axis scale object to create from an axis option: the ordinal builder covers
 * category, value and date-time axes, and the time builder covers time axes. Each build call reads
 * the option's min and max, casts the generic policy to the axis-specific policy interface, and
 * returns a custom scale when any explicit bound is present, otherwise the plain scale. The
 * builders keep no per-call fields, so each shared static instance can serve every axis.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;
    /// <summary>
    /// Responsible for building ordinal axis types, including Category, Value and DateTime axis types.
    /// </summary>
    public class _OrdinalAxisScaleBuilder : IAxisScaleBuilder
    {
        /// <summary>
        /// Global instance of ordinal axis scale builder.
        /// </summary>
        public static readonly _OrdinalAxisScaleBuilder defaultOrdinalAxisScaleBuilder = new _OrdinalAxisScaleBuilder();
        /// <summary>
        /// Build the scale according to the axis option and other settings like majorTickValueModelBuilder.
        /// </summary>
        public IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null)
        {
            var minValue = this._getMinValue(option);
            var maxValue = this._getMaxValue(option);
            var useActualMin = option.useActualMin;
            var useActualMax = option.useActualMax;
            // The cast yields null when the supplied policy is not an IOrdinalAxisScalePolicy, and
            // that null is passed on to the scale unchanged.
            var policy = axisScalePolicy as IOrdinalAxisScalePolicy;
            // Either useActual flag alone is enough to switch to the custom scale, even with no
            // explicit bound; for example, useActualMin true with min and max unset still yields a
            // _CustomOrdinalAxisScale with two null bounds.
            if (useActualMin || useActualMax || maxValue != null || minValue != null)
            {
                return new _CustomOrdinalAxisScale(minValue, maxValue, policy, majorTickValueModelBuilder, dataTicksChangeCallBack);
            }
            return new _OrdinalAxisScale(policy, majorTickValueModelBuilder, dataTicksChangeCallBack);
        }
        /// <summary>
        /// Only a Number-typed min counts as an explicit bound here; any other option type, such as
        /// a date, is treated as unset, so it cannot by itself trigger the custom scale.
        /// </summary>
        private double? _getMinValue(IAxisOption _thisOption)
        {
            if (_thisOption.min == null)
            {
                return null;
            }
            switch (_thisOption.min.type)
            {
                case ValueOptionType.Number:
                    return _thisOption.min.value;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Mirrors _getMinValue for the upper bound, with the same Number-only rule.
        /// </summary>
        private double? _getMaxValue(IAxisOption _thisOption)
        {
            if (_thisOption.max == null)
            {
                return null;
            }
            switch (_thisOption.max.type)
            {
                case ValueOptionType.Number:
                    return _thisOption.max.value;
                default:
                    return null;
            }
        }
    }
    /// <summary>
    /// Responsible for building TimeAxis type.
    /// </summary>
    public class _TimeAxisScaleBuilder : IAxisScaleBuilder
    {
        /// <summary>
        /// Global instance of time axis scale builder.
        /// </summary>
        public static readonly _TimeAxisScaleBuilder defaultTimeAxisScaleBuilder = new _TimeAxisScaleBuilder();
        /// <summary>
        /// Build the scale according to the axis option and other settings like majorTickValueModelBuilder.
        /// </summary>
        public IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null)
        {
            var minValue = this._getMinValue(option);
            var maxValue = this._getMaxValue(option);
            // Unlike the ordinal builder, useActualMin and useActualMax play no part in the
            // choice; only an explicit min or max selects _CustomTimeAxisScale.
            var policy = axisScalePolicy as ITimeAxisScalePolicy;
            if (minValue != null || maxValue != null)
            {
                return new _CustomTimeAxisScale(minValue, maxValue, policy, majorTickValueModelBuilder);
            }
            return new _TimeAxisScale(policy, majorTickValueModelBuilder);
        }

        private double? _getMinValue(IAxisOption _thisOption)
        {
            if (_thisOption.min == null)
            {
                return null;
            }
            // Both Number and Date types return value directly, so a date bound is expected to
            // already be held as a number in value.
            switch (_thisOption.min.type)
            {
                case ValueOptionType.Number:
                    return _thisOption.min.value;
                case ValueOptionType.Date:
                    return _thisOption.min.value;
                default:
                    return null;
            }
        }

        private double? _getMaxValue(IAxisOption _thisOption)
        {
            if (_thisOption.max == null)
            {
                return null;
            }
            switch (_thisOption.max.type)
            {
                case ValueOptionType.Number:
                    return _thisOption.max.value;
                case ValueOptionType.Date:
                    return _thisOption.max.value;
                default:
                    return null;
            }
        }
    }
}
