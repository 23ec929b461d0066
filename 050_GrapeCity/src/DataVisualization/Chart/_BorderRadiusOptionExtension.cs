/*
 * Builds border-radius options for the four corners from either a shorthand string or a single
 * number. _parseString splits the trimmed text into at most four space-separated tokens and
 * spreads them over the corners in the CSS border-radius order. It then hands each corner's token
 * to _ValueOptionExtension._parseStringPixelPercentageValueOption. _parseNumber classifies one
 * number the same way and applies it to every corner. Both pass an inclusive lower percentage
 * bound of 0 and no upper bound, so non-negative bare numbers become percentages and negative ones
 * become pixels.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents the _BorderRadiusOptionExtension.
    /// </summary>
    public class _BorderRadiusOptionExtension
    {
        /// <summary>
        /// Returns IBorderRadiusValueOption.
        /// </summary>
        public static IBorderRadiusValueOption _parseString(String str, JsonSerializerSettings settings)
        {
            _BorderRadiusValueOption result;
            var parts = default(List<string>);
            String topLeft = default(String), topRight = default(String), bottomRight = default(String), bottomLeft = default(String);
            // strictMode is compared with true, so a null setting counts as non-strict.
            result = new _BorderRadiusValueOption(null, settings.strictMode == true);
            parts = str.trim().split(" ", 4);
            topLeft = "";
            topRight = "";
            bottomRight = "";
            bottomLeft = "";
            if (parts != null)
            {
                // Token counts outside 1–4 leave every corner as the empty string, which the
                // parser turns into null because no number can be matched in it.
                switch (parts.Count)
                {
                    case 1:
                        topLeft = topRight = bottomLeft = bottomRight = parts[0];
                        break;
                    case 2:
                        topLeft = bottomRight = parts[0];
                        topRight = bottomLeft = parts[1];
                        break;
                    // Three tokens, as in "1px 2px 3px", give topLeft 1px, topRight and bottomLeft
                    // 2px, and bottomRight 3px.
                    case 3:
                        topLeft = parts[0];
                        topRight = bottomLeft = parts[1];
                        bottomRight = parts[2];
                        break;
                    case 4:
                        topLeft = parts[0];
                        topRight = parts[1];
                        bottomRight = parts[2];
                        bottomLeft = parts[3];
                        break;
                }
                result.topLeft = _ValueOptionExtension._parseStringPixelPercentageValueOption(topLeft, 0, null, true, false);
                result.topRight = _ValueOptionExtension._parseStringPixelPercentageValueOption(topRight, 0, null, true, false);
                result.bottomLeft = _ValueOptionExtension._parseStringPixelPercentageValueOption(bottomLeft, 0, null, true, false);
                result.bottomRight = _ValueOptionExtension._parseStringPixelPercentageValueOption(bottomRight, 0, null, true, false);
            }
            return result;
        }

        /// <summary>
        /// Returns IBorderRadiusValueOption.
        /// </summary>
        public static IBorderRadiusValueOption _parseNumber(double num, JsonSerializerSettings settings)
        {
            // A NaN yields null for all four corners. The same instance is assigned to every
            // corner, so the corners share one object.
            IValueOption value = _ValueOptionExtension._parseNumberPixelPercentageValueOption(num, 0, null, true, false);
            return new _BorderRadiusValueOption(null, settings.strictMode == true)
            {
                topLeft = value,
                topRight = value,
                bottomLeft = value,
                bottomRight = value
            };
        }
    }
}
