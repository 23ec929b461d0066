/*
 * Walks a list of transform options and checks the required fields of each by its concrete type.
 * Unpivot, calculate and aggregate options each go to their own private check, and options of any
 * other type get no checks. Each check calls _processError separately for every failing field, so
 * one option can produce several reports. The list is returned as given.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Validatate TransformOption list.
	/// </summary>
    public class _TransformOptionsValidator : _BaseValidator<List<ITransformOption>> {
        public _TransformOptionsValidator(bool strictMode = true): base(strictMode)
        {
        }

        public override List<ITransformOption> validate(List<ITransformOption> transformOptions, string propName, object instance)
        {
            // A null list throws NullReferenceException here. Null items match no type pattern and
            // are skipped.
            foreach (var o in transformOptions)
            {
                // Matching is on the concrete classes, and each match is then cast to its
                // interface, so the checks read only interface members.
                switch(o)
                {
                    case _UnpivotTransformOption unpivotTransformOption:
                        this.validateUnpivotTransformOption(unpivotTransformOption as IUnpivotTransformOption);
                    break;
                    case _CalculateTransformOption calculateTransformOption:
                        this.validateCalculateTransformOption(calculateTransformOption as ICalculateTransformOption);
                    break;
                    case _AggregateTransformOption aggregateTransformOption:
                        this.validateAggregateTransformOption(aggregateTransformOption as IAggregateTransformOption);
                    break;
                }
            }
            return transformOptions;
        }

        /// <summary>
        /// Unpivot needs category, valueFieldAs and outputAs to be non-null. names may be null, but
        /// when it is given it must hold exactly one entry; for example, ["x", "y"] is reported as
        /// UnexpectedValue.
        /// </summary>
        private void validateUnpivotTransformOption(IUnpivotTransformOption unpivotTransformOption)
        {
            if (unpivotTransformOption.names != null)
            {
                if (unpivotTransformOption.names.Count != 1)
                {
                    _processError(unpivotTransformOption.names, ErrorCode.UnexpectedValue);
                }
            }

            if (unpivotTransformOption.category == null)
            {
				_processError(unpivotTransformOption.category, ErrorCode.UnexpectedNullValue);
            }

            if (unpivotTransformOption.valueFieldAs == null)
            {
                _processError(unpivotTransformOption.valueFieldAs, ErrorCode.UnexpectedNullValue);
            }

            if (unpivotTransformOption.outputAs == null)
            {
                _processError(unpivotTransformOption.outputAs, ErrorCode.UnexpectedNullValue);
            }
        }

        /// <summary>
        /// Calculate needs both calculate and outputAs to be non-null.
        /// </summary>
        private void validateCalculateTransformOption(ICalculateTransformOption calculateTransformOption)
        {
            if (calculateTransformOption.calculate == null)
            {
                _processError(calculateTransformOption.calculate, ErrorCode.UnexpectedNullValue);
            }
            if (calculateTransformOption.outputAs == null)
            {
                _processError(calculateTransformOption.outputAs, ErrorCode.UnexpectedNullValue);
            }
        }

        /// <summary>
        /// A null aggregate list and an empty one are both reported as UnexpectedNullValue.
        /// </summary>
        private void validateAggregateTransformOption(IAggregateTransformOption aggregateTransformOption)
        {
            if (aggregateTransformOption.aggregate == null)
            {
				_processError(aggregateTransformOption.aggregate, ErrorCode.UnexpectedNullValue);
            }
            // Testing for non-null again keeps Count from being read on a null list if
            // _processError returns.
            if (aggregateTransformOption.aggregate != null)
            {
                if (aggregateTransformOption.aggregate.Count == 0)
                {
                    _processError(aggregateTransformOption.aggregate, ErrorCode.UnexpectedNullValue);
                }
            }
        }
    }
}
