/*
 * Accepts a hover animation option only when it exists and its duration is greater than zero;
 * otherwise it returns null without reporting any error.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _HoverAnimationOptionValidator : _BaseValidator<Options.IHoverAnimationOption>
    {
        public _HoverAnimationOptionValidator(bool strictMode): base(strictMode) { }
        public override Options.IHoverAnimationOption validate(Options.IHoverAnimationOption value, string propName, object instance)
        {
            if (value == null)
                return null;
            if (!(value.duration > 0))
                return null;
            return value;
        }
    }
}
