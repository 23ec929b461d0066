/*
 * Narrows a time axis to caller-supplied bounds. The two optional limits kept at construction go
 * to the policy together with the computed range. The policy's result then replaces the scale's
 * minimum and maximum.
 */
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomTimeAxisScale : _TimeAxisScale
    {
        private readonly System.Nullable<double> _minValue;

        private readonly System.Nullable<double> _maxValue;
        public _CustomTimeAxisScale(System.Nullable<double> minValue,System.Nullable<double> maxValue,ITimeAxisScalePolicy policy,ITickValueModelBuilder majorTickValueModelBuilder):base(policy,majorTickValueModelBuilder) 
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }
        protected override void _calculateMinMax() {
            IDataDomain domain = _policy.calculateCustomMinMax(___min,___max,_minValue,_maxValue);
            // Both bounds are mapped with the same actual date mode. The policy must fill both
            // values, because reading Value on an empty Nullable throws.
            ___min = _getValueByDateMode((double)domain._min.Value,_getActualDateMode());
            ___max = _getValueByDateMode((double)domain._max.Value,_getActualDateMode());
        }
    }

}
