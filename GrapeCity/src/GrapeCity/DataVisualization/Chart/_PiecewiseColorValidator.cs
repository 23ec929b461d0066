/*
 * Validates a piecewise color option. Null, linear gradient and CSS color options pass through
 * unchanged. Any other option is reported through _processError as UnexpectedValue and replaced
 * with null. strictMode is passed to the base validator.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PiecewiseColorValidator : _BaseValidator<Options.IColorOption>
    {
        public _PiecewiseColorValidator(Boolean strictMode = true) : base(strictMode) { }
        public override Options.IColorOption validate(Options.IColorOption value, string propName, object instance)
        {
            switch (value)
            {
                case null:
                    return null;
                case Options.ILinearGradientOption:
                case Options.ICssColorOption: return value;
                default:
                    this._processError(value, ErrorCode.UnexpectedValue);
                    return null;
            }
        }
    }
}
