/*
 * Normalizes a list of sizes in place so that each entry is a positive Pixel or Available value.
 * Any other entry is replaced by a star value of 1.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValueOptionPixelStarValidator : _BaseValidator<List<IValueOption>>
    {
        public _ValueOptionPixelStarValidator(bool strictMode = true) : base(strictMode)
        {
        }

        public override List<IValueOption> validate(List<IValueOption> value, string propName, object instance)
        {
            for (var i = 0; i < value.Count; i++)
            {
                // A null entry becomes star 1 without a report. A wrong type or a value of zero or
                // below, such as Pixel 0, is reported and then replaced by star 1.
                if (value.get(i) == null)
                {
                    value.set(i, _ValueOptionExtension._starValueOption(1));
                }
                else if ((value.get(i).type != ValueOptionType.Pixel && value.get(i).type != ValueOptionType.Available) || value.get(i).value <= 0)
                {
                    this._processError(value, ErrorCode.UnexpectedValue);
                    value.set(i, _ValueOptionExtension._starValueOption(1));
                }
            }

            return value;
        }
    }
}
