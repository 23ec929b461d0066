/*
 * Checks that a list of aggregate options was supplied: a non-null list passes through unchanged,
 * and null is reported as an unexpected null value.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using static GrapeCity.DataVisualization.TypeScript.Functions;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateOptionValidator : _BaseValidator<List<IAggregateOption>>
    {
        public _AggregateOptionValidator(bool strictMode) : base(strictMode)
        {
        }

        public override List<IAggregateOption> validate(List<IAggregateOption> value, string propName, object instance)
        {
            switch (value != null)
            {
                case true:
                    return value;
            }
            // Strict mode throws here; otherwise the null falls through and is returned.
            this._processError<List<IAggregateOption>>(value, ErrorCode.UnexpectedNullValue);
            return value;
        }
    }
}
