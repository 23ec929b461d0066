/*
 * Keeps a hover animation option only when its duration is positive; a null option, or one with
 * zero or negative duration, becomes null without any error being reported.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{

    public class _HoverAnimationOptionValidator : _BaseValidator<IHoverAnimationOption>
    {
        public _HoverAnimationOptionValidator(bool strictMode)
            : base(strictMode)
        {
        }

        public override IHoverAnimationOption validate(IHoverAnimationOption value, string propName, object instance)
        {
            if (value == null)
                return null;

            if (value.duration > 0)
            {
                return value;
            }

            return null;
        }
    }
}
