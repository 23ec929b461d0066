/*
 * Validates piecewise colour options: null, linear gradients and CSS colours pass through
 * unchanged.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    using System;

    public class _PiecewiseColorValidator : _BaseValidator<IColorOption>
    {
        public _PiecewiseColorValidator(Boolean strictMode = true) : base(strictMode) { }
        public override IColorOption validate(IColorOption value, String propName, Object instance)
        {
            // The empty branches only accept these cases, and they fall through to return the
            // value itself.
            if (value == null) { }
            else if (value is ILinearGradientOption) { }
            else if (value is ICssColorOption) { }
            else
            {
                // Any other colour option type is reported with UnexpectedValue, and null is
                // returned in its place.
                this._processError<IColorOption>(value, ErrorCode.UnexpectedValue);
                return null;
            }
            return value;
        }
    }
}
