/*
 * Base for option validators. Subclasses implement validate and call _processError when a rule
 * fails. That call throws in strict mode and otherwise hands the value back, so the subclass
 * decides what to return.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseValidator<T>
    {
        protected readonly bool _strictMode;

        public _BaseValidator(bool strictMode = true)
        {
            _strictMode = strictMode;
        }

        protected TValue _processError<TValue>(TValue value, ErrorCode errorCode, params object[] args)
        {
            // The offending value goes first and any extra args follow, so OptionError receives
            // e.g. [max, min] for MaxLessThanMin.
            List<object> ruleChecksResults = new List<object>();
            ruleChecksResults.push(value);

            for (int argIndex = 0; argIndex < args.Length; argIndex++)
            {
                object arg = args[argIndex];
                ruleChecksResults.push(arg);
            }

            switch (_strictMode)
            {
                case true:
                    throw new OptionError(errorCode, ruleChecksResults.toArray());
            }

            return value;
        }

        public abstract T validate(T value, string propName, object instance);
    }
}
