/*
 * Turns loosely typed option values into typed chart options: an aggregate into its text, an
 * arbitrary object into a color option, and an object into a number checked against optional
 * bounds. A null input gives a null result, and a value of a shape the code does not accept throws
 * OptionError carrying that value.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CastExtension
    {
        public static string toAggregateString(Aggregate value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Accepts three shapes in turn: an existing IColorOption is returned as is, a string is
        /// parsed by the color converter, and a JsonElement is read by a converter built with true;
        /// anything else throws.
        /// </summary>
        public static IColorOption toColorOptionOrNull(object value)
        {
            if (value == null)
            {
                return null;
            }

            var colorOption = value as IColorOption;
            if (colorOption != null)
            {
                return colorOption;
            }

            if (Functions.TypeOf(value) == "string")
            {
                var color = _ColorOptionConverter._toColorOptionFromString(_AnyTypeExtension._toString(value), null);
                // A string the converter cannot parse is an error rather than a null result, so
                // only a null input yields null.
                if (color == null)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, new object[] { value });
                }
                return color;
            }

            if (value is JsonElement element)
            {
                return new _ColorOptionConverter(true).fromJson(element, null);
            }

            throw new OptionError(ErrorCode.UnexpectedValue, new object[] { value });
        }

        public static double? _toNumberOptionOrNull(object value, double? min = default, double? max = default, bool autoCorrect = false)
        {
            if (value == null)
            {
                return null;
            }

            if (Functions.TypeOf(value) != "number")
            {
                throw new OptionError(ErrorCode.LegalNumberValueRequired, new object[] { value });
            }

            // NaN has already passed the type check, so it is rejected here on its own.
            if (Functions.isNaN(value))
            {
                throw new OptionError(ErrorCode.LegalNumberValueRequired, new object[] { value });
            }

            double? result = ObjectUtil.ToDouble(value);

            // The min check runs before the max check, so when both bounds apply with autoCorrect
            // and min is above max, max wins: value 7, min 10, max 5 becomes 10, then 5.
            if (min.HasValue && result < min)
            {
                // Without autoCorrect an out-of-range value throws, and the error carries both the
                // value and the bound it broke; with it, the value is clamped to that bound.
                if (!autoCorrect)
                {
                    throw new OptionError(ErrorCode.GreaterThanOrEqualToNumberValueRequired, new object[] { value, min });
                }
                result = min;
            }

            if (max.HasValue && result > max)
            {
                if (!autoCorrect)
                {
                    throw new OptionError(ErrorCode.LowerThanOrEqualToNumberValueRequired, new object[] { value, max });
                }
                result = max;
            }

            return result;
        }
    }
}
