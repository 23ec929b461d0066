/*
 * Normalizes a list of strings: it optionally drops null items, then turns an empty list into null
 * or a null list into an empty one, and finally reports UnexpectedValue when a non-null result
 * lacks the configured count. The constructor flags decide which steps run, and validate returns
 * the possibly replaced list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Validatate a string array.
    /// </summary>
    public class _StringArrayValidator : _BaseValidator<List<string>> {
        /// <summary>
        /// expectedCount is compared with the integer Count, so a fractional value such as 2.5 can
        /// never match.
        /// </summary>
        public _StringArrayValidator(bool strictMode, bool emptyAsNull = false, bool nullAsEmpty = false, bool filterOutNullItem = true, double? expectedCount = null) : base(strictMode)
        {
            this.emptyAsNull = emptyAsNull;
            this.nullAsEmpty = nullAsEmpty;
            this.filterOutNullItem = filterOutNullItem;
            this.expectedCount = expectedCount;
        }

        public override List<string> validate(List<string> value, string propName, object instance)
        {
            List<string> res = value;
            if (this.filterOutNullItem)
            {
                if (res != null)
                {
                    res = res.filter(item => item != null);
                }
            }

            // This runs after filtering, so [null, null] counts as empty. When both flags are set,
            // emptyAsNull wins and the null is not turned back into an empty list.
            if (this.emptyAsNull && res != null && res.Count == 0)
            {
                res = null;
            }
            else if (this.nullAsEmpty && res == null)
            {
                res = new List<string>();
            }

            // A null result skips the count check. For example, expectedCount 2 with ["a"] is
            // reported.
            if (this.expectedCount != null && res != null)
            {
                if (res.Count != this.expectedCount.Value)
                {
                    _processError(res, ErrorCode.UnexpectedValue);
                }
            }

            return res;
        }

        private bool emptyAsNull = false;

        private bool nullAsEmpty = false;

        private bool filterOutNullItem = false;

        private double? expectedCount = null;

    }
}
