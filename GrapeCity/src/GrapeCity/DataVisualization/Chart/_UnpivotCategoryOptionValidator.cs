/*
 * Requires an unpivot category option whose fieldAs is set. A null option and a null fieldAs are
 * both reported as UnexpectedNullValue, and the input is returned as given in every case.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _UnpivotCategoryOptionValidator : _BaseValidator<IUnpivotCategoryOption>
    {
        public _UnpivotCategoryOptionValidator(bool strictMode = true) : base(strictMode) { }

        public override IUnpivotCategoryOption validate(IUnpivotCategoryOption value, string propName, object instance)
        {
            if (value?.fieldAs != null)
            {
                return value;
            }

            _processError(value, ErrorCode.UnexpectedNullValue);
            return value;
        }
    }
}
