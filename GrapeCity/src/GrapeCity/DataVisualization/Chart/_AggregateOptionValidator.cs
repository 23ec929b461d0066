/*
 * Validates an aggregate option list: a non-null list passes through unchanged, and a null list is
 * reported as UnexpectedNullValue, which throws in strict mode and otherwise returns null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateOptionValidator : _BaseValidator<List<IAggregateOption>>
    {
        public _AggregateOptionValidator(bool strictMode) : base(strictMode) { }
        public override List<IAggregateOption> validate(List<IAggregateOption> value, string propName, object instance)
        {
            if (value != null)
            {
                return value;
            }

            _processError(value, ErrorCode.UnexpectedNullValue);
            return value;
        }
    }
}
