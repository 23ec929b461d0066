/*
 * Builds the scale for a time axis. The axis option's min and max are read as numeric values. A
 * _CustomTimeAxisScale carrying them is created when either one is present, and a plain
 * _TimeAxisScale otherwise. The supplied policy is passed on only if it implements
 * ITimeAxisScalePolicy, so any other or absent policy reaches the scale as null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TimeAxisScaleBuilder : IAxisScaleBuilder
    {
        /// <summary>
        /// The builder has no fields, so this one shared instance can serve every caller.
        /// </summary>
        public static readonly _TimeAxisScaleBuilder defaultTimeAxisScaleBuilder = new _TimeAxisScaleBuilder();
        public IAxisScale build(IAxisOption option, ITickValueModelBuilder majorTickValueModelBuilder, IAxisScalePolicy axisScalePolicy = null, AxisScaleChangeCallback dataTicksChangeCallBack = null)
        {
            var minValue = this._convertMinValue(option);
            var maxValue = this._convertMaxValue(option);
            ITimeAxisScalePolicy policy = axisScalePolicy as ITimeAxisScalePolicy;

            if(minValue != null || maxValue != null)
            {
                return new _CustomTimeAxisScale(minValue, maxValue, policy, majorTickValueModelBuilder);
            } else
            {
                return new _TimeAxisScale(policy, majorTickValueModelBuilder);
            }
        }

        private double? _convertMinValue(IAxisOption _axisOption)
        {
            double? minValue = null;
            if(_axisOption.min != null)
            {
                // Only Date and Number options give a usable value, and the types are compared by
                // their integer values. Any other type returns null, so that bound is treated as
                // unset.
                if((int)_axisOption.min.type == (int)ValueOptionType.Date || (int)_axisOption.min.type == (int)ValueOptionType.Number)
                {
                    minValue = _axisOption.min.value;
                }
                else
                {
                    return null;
                }
            }
            return minValue;
        }

        private double? _convertMaxValue(IAxisOption _axisOption)
        {
            double? maxValue = null;
            if (_axisOption.max != null)
            {
                if ((int)_axisOption.max.type == (int)ValueOptionType.Date || (int)_axisOption.max.type == (int)ValueOptionType.Number)
                {
                    maxValue = _axisOption.max.value;
                }
                else
                {
                    return null;
                }
            }
            return maxValue;
        }

    }

}
