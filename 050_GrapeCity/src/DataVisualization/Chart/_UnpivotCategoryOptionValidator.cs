/*
 * Requires an unpivot category option and its fieldAs to be present, and reports
 * UnexpectedNullValue when either is null.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _UnpivotCategoryOptionValidator : _BaseValidator<IUnpivotCategoryOption>
    {
        public _UnpivotCategoryOptionValidator(bool strictMode = true) : base(strictMode)
        {
        }

        public override IUnpivotCategoryOption validate(IUnpivotCategoryOption value, string propName, object instance)
        {
            if (value == null || value.fieldAs == null)
            {
                this._processError(value, ErrorCode.UnexpectedNullValue);
            }

            // The input is returned as given even after a report, so callers may still receive
            // null.
            return value;
        }
    }
}
