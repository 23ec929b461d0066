/*
 * Repairs a list of value options in place and returns the same list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionPixelStarValidator : _BaseValidator<List<IValueOption>>
    {
        public _ValueOptionPixelStarValidator(bool strictMode = true) : base(strictMode) { }

        public override List<IValueOption> validate(List<IValueOption> value, string propName, object instance)
        {
            // The list itself must not be null, since Count is read without a check.
            for (int i = 0; i < value.Count; i++)
            {
                // A null entry becomes a star option of 1 without any report.
                if (value[i] == null)
                {
                    value[i] = _ValueOptionExtension._starValueOption(1);
                    continue;
                }

                // Types other than Available or Pixel are rejected, and so are values of 0 or
                // below. For example, Pixel 0 becomes star 1 after a report.
                if ((value[i].type != ValueOptionType.Available && value[i].type != ValueOptionType.Pixel)
                    || value[i].value <= 0)
                {
                    // The whole list, not the single entry, is passed to _processError.
                    _processError(value, ErrorCode.UnexpectedValue);
                    value[i] = _ValueOptionExtension._starValueOption(1);
                }
            }

            return value;
        }
    }
}
