using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// This will validate strings
    /// </summary>
    public class _StringArrayValidator : _BaseValidator<List<string>>
    {
        private bool _emptyAsNull;
        private bool _nullAsEmpty;
        private bool _filterOutNullItem;
        private double? _expectedCount;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strictMode">If true and validation fails, throw exception</param>
        /// <param name="emptyAsNull">an empty array will be treated as null</param>
        /// <param name="nullAsEmpty">null will be treated as empty</param>
        /// <param name="filterOutNullItem">all null item will be filter out</param>
        /// <param name="expectedCount">check array count</param>
        public _StringArrayValidator(Boolean strictMode, Boolean emptyAsNull = false, Boolean nullAsEmpty = false, Boolean filterOutNullItem = true, double? expectedCount = null)
            : base(strictMode)
        {
            this._emptyAsNull = emptyAsNull;
            this._nullAsEmpty = nullAsEmpty;
            this._filterOutNullItem = filterOutNullItem;
            this._expectedCount = expectedCount;
        }

        /// <summary>
        /// Validate the value
        /// </summary>
        /// <param name="value">value to validate</param>
        /// <param name="propName">the property name to validate, just for warning information. Can be null</param>
        /// <param name="instance">validation target, just for warning information. Can be null</param>
        /// <returns></returns>
        public override List<string> validate(List<string> value, string propName, object instance)
        {
            // Work on a local copy of the reference so the filtering and null or empty swaps below
            // never touch the caller's variable.
            var val = value;

            // Null items are dropped before the empty check, so a list holding only nulls counts
            // as empty and becomes null when empty lists are treated as null.
            if (this._filterOutNullItem && val != null)
            {
                val = val.filter(item => item != null);
            }

            // The empty-to-null swap is tested first, so with both flags set an empty list comes
            // back as null and a null list stays null.
            if (this._emptyAsNull && val != null && val.Count == 0)
            {
                val = null;
            }
            else if (this._nullAsEmpty && val == null)
            {
                val = new List<string>();
            }

            // The count check runs after filtering and after the null or empty swap. A null result
            // is never checked, but an empty list made from null is, so with an expected count of
            // 2 it is reported.
            if (this._expectedCount != null && val != null)
            {
                if (val.Count != this._expectedCount.Value)
                {
                    // The error is reported but the list is still returned unchanged, so outside
                    // strict mode a list of the wrong length passes through.
                    this._processError(val, ErrorCode.UnexpectedValue);
                }
            }

            return val;
        }
}
}
