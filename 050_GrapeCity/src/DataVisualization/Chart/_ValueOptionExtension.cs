/*
 * Builds and parses value options tagged as pixel, percentage or available size. The typed
 * factories wrap a number in a _ValueOption. _parseValueWithUnit pulls a number out of a string
 * and accepts it only when the rest is exactly a given unit. The string parsers try units in a
 * fixed order, falling back to a bare number. For bare numbers,
 * _parseNumberPixelPercentageValueOption chooses between percentage and pixel by an optional
 * range.
 */
using System;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the _ValueOptionExtension.
    /// </summary>
    public class _ValueOptionExtension
    {
        /// <summary>
        /// Returns IValueOption.
        /// </summary>
        public static IValueOption _starValueOption(double value)
        {
            return new _ValueOption(null, false)
            {
                type = ValueOptionType.Available,
                value = value
            };
        }

        /// <summary>
        /// Returns IValueOption.
        /// </summary>
        public static IValueOption _pixelValueOption(double value)
        {
            return new _ValueOption(null, false)
            {
                type = ValueOptionType.Pixel,
                value = value
            };
        }

        /// <summary>
        /// Returns IValueOption.
        /// </summary>
        public static IValueOption _percentageValueOption(double value)
        {
            return new _ValueOption(null, false)
            {
                type = ValueOptionType.Percentage,
                value = value
            };
        }

        /// <summary>
        /// Returns double.
        /// </summary>
        public static double _parseValueWithUnit(String str, String unit)
        {
            // Lowercasing lets "12.5PX" match "px": the match "12.5" leaves "px", so 12.5 is
            // returned. "12 px" leaves " px" and yields NaN.
            str = str.trim().toLowerCase();
            // The pattern needs at least one digit before any fraction, and allows an optional
            // sign and exponent.
            var regex = new RegExp("([+-]?\\d+)(\\.\\d+)?([eE][+-]?\\d+)?", "");
            var match = str.match(regex);
            if (match != null)
            {
                if (str.slice(match[0].Length) == unit)
                {
                    return Functions.parseFloat(match[0]);
                }
            }
            // NaN signals failure to every caller here, each of which tests it with isNaN.
            return Double.NaN;
        }

        /// <summary>
        /// Returns IValueOption.
        /// </summary>
        public static IValueOption _parseNumberPixelPercentageValueOption(double num, double? minPercentage, double? maxPercentage, bool leftClose, bool rightClose)
        {
            if (Functions.isNaN(num))
            {
                return null;
            }
            // A null bound leaves that side open. A closed side (leftClose or rightClose true)
            // lets a number equal to the bound count as a percentage.
            if (minPercentage.HasValue)
            {
                if (num < minPercentage.Value)
                {
                    return _pixelValueOption(num);
                }
                if (!leftClose && num == minPercentage.Value)
                {
                    return _pixelValueOption(num);
                }
            }
            if (maxPercentage.HasValue)
            {
                if (num > maxPercentage.Value)
                {
                    return _pixelValueOption(num);
                }
                if (!rightClose && num == maxPercentage.Value)
                {
                    return _pixelValueOption(num);
                }
            }
            // With min 0 (closed) and max 1 (open), 0 and 0.5 become percentages, while 1 and -2
            // become pixels. The value is kept unscaled.
            return _percentageValueOption(num);
        }

        /// <summary>
        /// Returns IValueOption.
        /// </summary>
        public static IValueOption _parseStringPixelPercentageValueOption(String str, double? minPercentage, double? maxPercentage, bool leftClose, bool rightClose)
        {
            double pixel = default(double);
            double percentage = default(double);
            // Pixels are tried first, then percentages, then a bare number, and the first unit
            // that parses wins.
            pixel = _parseValueWithUnit(str, "px");
            if (!Functions.isNaN(pixel))
            {
                return _pixelValueOption(pixel);
            }
            percentage = _parseValueWithUnit(str, "%");
            if (!Functions.isNaN(percentage))
            {
                // "50%" becomes a percentage of 0.5 and skips the range check, whereas a bare
                // "0.5" is range-checked but keeps its value as given.
                return _percentageValueOption(percentage / 100);
            }
            else
            {
                var number = _parseValueWithUnit(str, "");
                if (!Functions.isNaN(number))
                {
                    return _parseNumberPixelPercentageValueOption(number, minPercentage, maxPercentage, leftClose, rightClose);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns IValueOption.
        /// </summary>
        public static IValueOption _parseStringPixelValueOption(String str)
        {
            double pixel = default(double);
            pixel = _parseValueWithUnit(str, "px");
            if (!Functions.isNaN(pixel))
            {
                return _pixelValueOption(pixel);
            }
            else
            {
                // Without a unit the number is taken as pixels. Any other text returns null.
                var number = _parseValueWithUnit(str, "");
                if (!Functions.isNaN(number))
                {
                    return _pixelValueOption(number);
                }
            }
            return null;
        }
    }
}
