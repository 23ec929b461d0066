/*
 * Validates a list of numbers against an optional exact length and optional inclusive bounds. A
 * list that is too long is reported and cut down to its first _length items, and checking then
 * goes on. A list that is too short, or that holds NaN or a value out of bounds, is reported and
 * rejected as null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{

    public class _NumberArrayValidator : _BaseValidator<List<double>>
    {
        private readonly int? _length;
        private readonly double? _min;
        private readonly double? _max;

        public _NumberArrayValidator(bool strictMode, int? length = null, double? min = null, double? max = null)
            : base(strictMode)
        {
            _length = length;
            _min = min;
            _max = max;
        }

        public override List<double> validate(List<double> value, string propName, object instance)
        {
            if (value == null)
            {                
                return null;
            }

            if (_length != null)
            {
                // With _length 2, [1, 2, 3] is reported and then trimmed to [1, 2]. That shortened
                // list is the one the element checks below inspect.
                if (value.Count > _length.Value)
                {
                    _processError(value, ErrorCode.UnexpectedValue);
                    value = value.slice(0, _length.Value);
                }
                else if (value.Count < _length.Value)
                {
                    // Unlike an overlong list, a short list is not padded and is rejected
                    // outright.
                    _processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }
            }

            // The first bad element ends the check. With _min 0, the list [1, -1] is reported once
            // and becomes null.
            for (var i = 0; i < value.Count; i++)
            {
                var v = value[i];

                if (Functions.isNaN(v))
                {
                    _processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }

                if (_min != null && v < _min)
                {
                    _processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }

                if (_max != null && v > _max)
                {
                    _processError(value, ErrorCode.UnexpectedValue);
                    return null;
                }
            }

            return value;
        }
    }

}
