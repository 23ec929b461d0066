/*
 * Checks a list of data transform options by dispatching each entry on its concrete type to a
 * private check for unpivot, aggregate or calculate options, while entries of any other type pass
 * unchecked. Each check only tests required fields and reports problems through the inherited
 * _processError, and the list itself is returned as given.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This will validate array of data transform
    /// </summary>
    public class _TransformOptionsValidator : _BaseValidator<List<ITransformOption>>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strictMode">If true and validation fails, throw exception</param>
        public _TransformOptionsValidator(Boolean strictMode = true)
            : base(strictMode)
        {
        }

        /// <summary>
        /// Validate the value
        /// </summary>
        /// <param name="transformOptions">value to validate</param>
        /// <param name="propName">the property name to validate, just for warning information. Can be null</param>
        /// <param name="instance">validation target, just for warning information. Can be null</param>
        /// <returns></returns>
        public override List<ITransformOption> validate(List<ITransformOption> transformOptions, String propName, object instance)
        {
            foreach (var option in transformOptions)
            {
                if (option is _UnpivotTransformOption)
                {
                    // The as cast cannot yield null here, because the is test on the line above
                    // has just passed.
                    this._validateUnpivotTransform(option as _UnpivotTransformOption);
                }
                else if(option is _AggregateTransformOption)
                {
                    this._validateAggregateTransform(option as _AggregateTransformOption);
                }
                else if(option is _CalculateTransformOption)
                {
                    this._validateCalculateTransform(option as _CalculateTransformOption);
                }
                else
                {
                    // Other transform types get no checks and stay in the list.
                    continue;
                }
            }

            // The same list instance comes back, with no entries removed or replaced, even when
            // errors were reported.
            return transformOptions;
        }

        private void _validateUnpivotTransform(IUnpivotTransformOption option)
        {
            if (option.names != null)
            {
                // names is optional, since null skips this test, but when present it must hold
                // exactly one entry; both an empty list and a two-name list report
                // UnexpectedValue.
                if (option.names.Count != 1)
                {
                    this._processError(option.names, ErrorCode.UnexpectedValue);
                }
            }

            // The three required fields are tested independently, so one option can report up to
            // three null errors if _processError returns instead of stopping.
            if (option.category == null)
            {
                this._processError(option.category, ErrorCode.UnexpectedNullValue);
            }

            if (option.valueFieldAs == null)
            {
                this._processError(option.valueFieldAs, ErrorCode.UnexpectedNullValue);
            }

            if (option.outputAs == null)
            {
                this._processError(option.outputAs, ErrorCode.UnexpectedNullValue);
            }
        }

        private void _validateCalculateTransform(ICalculateTransformOption option)
        {
            if (option.calculate == null)
            {
                this._processError(option.calculate, ErrorCode.UnexpectedNullValue);
            }

            if (option.outputAs == null)
            {
                this._processError(option.outputAs, ErrorCode.UnexpectedNullValue);
            }
        }

        private void _validateAggregateTransform(IAggregateTransformOption option)
        {
            if (option.aggregate == null)
            {
                this._processError(option.aggregate, ErrorCode.UnexpectedNullValue);
            }
            else if (option.aggregate.Count == 0)
            {
                // An empty aggregate list is reported with the same null code as a missing one.
                this._processError(option.aggregate, ErrorCode.UnexpectedNullValue);
            }
        }
}
}
