/*
 * Validates a list of numbers against an optional exact length and optional inclusive bounds given
 * at construction. A list that is too long is reported and truncated to the required length. A
 * list that is too short, contains NaN, or has an element outside min or max is reported with
 * UnexpectedValue and rejected as null. Null input returns null without a report.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.TypeScript.Functions;

//传入指定长度的数组
namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberArrayValidator : _BaseValidator<List<double>>
    {
        private readonly int? length;
        private readonly double? min;
        private readonly double? max;
        public _NumberArrayValidator(bool strictMode, int? length = null, double? min = null, double? max = null) : base(strictMode)
        {
            this.length = length;
            this.min = min;
            this.max = max;
        }
        public override List<double> validate(List<double> value, string propName, object instance)
        {
            var i = 0;
            if (value == null)
                return null;
            if (this.length != null)
            {
                // With length 2, [1, 2, 3] is reported and cut to [1, 2], so the elements beyond
                // the length are never checked. [1] is reported and rejected.
                if (value.Count > this.length)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    value = ArrayExtension.slice(value, 0, this.length.Value);
                }
                else if (value.Count < this.length)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }
            }
            // The first failing element ends validation, so later elements are not inspected.
            for (i = 0; i < value.Count; i++)
            {
                if (isNaN(value[i]))
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }
                // Bounds are inclusive: with min 0, a value of 0 passes, while -0.1 makes the
                // whole list return null.
                if (this.min != null && value[i] < this.min)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }
                if (this.max != null && value[i] > this.max)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }
            }
            return value;
        }
    }
}
