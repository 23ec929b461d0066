/*
 * Converts loosely typed option values into typed chart options: an aggregate enum to its name, an
 * object to a color option, and an object to a nullable number checked against optional bounds.
 * Null input gives null in both object converters. Values of an unsupported kind raise OptionError
 * carrying the offending value rather than being ignored.
 */
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart
{
    public static class _CastExtension
    {
        static public string toAggregateString(this Aggregate value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Checks run in order: an existing IColorOption is returned unchanged, a string is parsed,
        /// and a JsonElement goes through the JSON converter. A string the parser cannot read (it
        /// returns null) is reported as UnexpectedValue.
        /// </summary>
        static public IColorOption toColorOptionOrNull(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is IColorOption)
            {
                return (IColorOption)value;
            }
            if (TypeScript.Functions.TypeOf(value) == "string")
            {
                var colorOption = _ColorOptionConverter._toColorOptionFromString(_AnyTypeExtension._toString(value));
                if (colorOption == null)
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, value);
                }
                return colorOption;
            }
            if (value is JsonElement)
            {
                return new _ColorOptionConverter(true).fromJson((JsonElement)value, null);
            }
            else
            {
                throw new OptionError(ErrorCode.UnexpectedValue, value);
            }
        }

        /// <summary>
        /// With autoCorrect, out-of-range values are clamped instead of rejected: for min 0 and max
        /// 10, -5 becomes 0 and 15 becomes 10. Without autoCorrect, each case throws an error that
        /// carries the violated bound.
        /// </summary>
        static public double? _toNumberOptionOrNull(object value, double? min = null, double? max = null, bool autoCorrect = false)
        {
            if (value == null)
            {
                return null;
            }
            switch (TypeScript.Functions.TypeOf(value))
            {
                case "number":
                    if (TypeScript.Functions.isNaN(value))
                    {
                        throw new OptionError(ErrorCode.LegalNumberValueRequired, value);
                    }
                    double v = TypeScript.ObjectUtil.ToDouble(value);
                    if (min != null && v < min)
                    {
                        if (autoCorrect)
                        {
                            v = min.Value;
                        }
                        else
                        {
                            throw new OptionError(ErrorCode.GreaterThanOrEqualToNumberValueRequired, value, min);
                        }
                    }
                    if (max != null && v > max)
                    {
                        if (autoCorrect)
                        {
                            return max;
                        }
                        else
                        {
                            throw new OptionError(ErrorCode.LowerThanOrEqualToNumberValueRequired, value, max);
                        }
                    }
                    return v;
                // Non-number values, including numeric strings, are rejected rather than parsed.
                default:
                    throw new OptionError(ErrorCode.LegalNumberValueRequired, value);
            }
        }
    }
}
