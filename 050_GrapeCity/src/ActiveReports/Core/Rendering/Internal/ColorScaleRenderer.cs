/*
 * Maps a number onto a two- or three-stop color scale and returns the blended color as an RGB
 * string. Each public entry point packs its stop values into an array and parses each stop color,
 * falling back by position. Both arrays then go to GetColorScale, which returns Transparent for
 * mismatched, unsorted or out-of-range input. On an exact stop hit it returns that stop's color;
 * otherwise it blends linearly between the two neighbouring stops, channel by channel including
 * alpha.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ColorScaleRenderer
    {
        /// <summary>
        /// Fallback colors by stop position, used when a stop string is null, empty, unparsable or
        /// parses to an empty color.
        /// </summary>
        private static readonly Color[] ColorScale2DefaultColors = new Color[] {Color.Silver, Color.WhiteSmoke};
        private static readonly Color[] ColorScale3DefaultColors = new Color[] {Color.Silver, Color.Gainsboro, Color.WhiteSmoke};
        
        public static string GetColorScale3(double value, double minValue, double midValue, double maxValue, 
            string minColor, string midColor, string maxColor)
        {
            var minMidMax = new double[]{minValue, midValue, maxValue};
            Color[] colors = ParseColors(minColor, midColor, maxColor);
            
            return GetColorScale(value, minMidMax, colors);
        }

        public static string GetColorScale2(double value, double minValue, double maxValue, string minColor, string maxColor)
        {
            var minMax = new double[]{minValue, maxValue};
            Color[] colors = ParseColors(minColor, maxColor);
            
            return GetColorScale(value, minMax, colors);
        }
        
        private static Color[] ParseColors(params string[] colorStrings)
        {
            Color[] colors = new Color[colorStrings.Length];
            // Defaults are chosen by count: three strings take the three-stop set, any other count
            // the two-stop set.
            Color[] defaults = colorStrings.Length == 3
                ? ColorScale3DefaultColors
                : ColorScale2DefaultColors;
            for (int i = 0; i < colorStrings.Length; i++)
                colors[i] = ParseColor(colorStrings[i], defaults[i]);
            return colors;
        }

        private static Color ParseColor(string colorString, Color defaultColor)
        {
            try
            {
                if (string.IsNullOrEmpty(colorString))
                    return defaultColor;
    
                Color c = ColorExtension.ToColor(colorString);
                return c.IsEmpty ? defaultColor : c;
            }
            catch (ArgumentException)
            {
                return defaultColor;
            }
        }
        private static string GetColorScale(double value, double[] parameters, Color[] colors)
        {
            int paramLength = parameters.Length;
            // Stops and colors must pair one to one; both public methods pass equal counts.
            if (parameters.Length == 0 || colors.Length != parameters.Length)
                return ColorExtension.ToRgbString(Color.Transparent);

            for (int i = 1; i < parameters.Length; i++)
            {
                if (parameters[i] < parameters[i - 1])
                    return ColorExtension.ToRgbString(Color.Transparent);
            }

            if (value < parameters[0])
                return ColorExtension.ToRgbString(Color.Transparent);
            if (value > parameters[paramLength - 1])
                return ColorExtension.ToRgbString(Color.Transparent);

            // Binary search relies on the ascending order checked above. A non-negative result is
            // an exact hit on a stop; with equal stops any of the matching indexes may come back.
            int position = Array.BinarySearch(parameters, value);
            if (position >= 0)
                return ColorExtension.ToRgbString(colors[position]);
            // BinarySearch
            position = ~position;
            double upperParameter = parameters[position];
            double lowerParameter = parameters[position - 1];
            Color upperColor = colors[position];
            Color downColor = colors[position - 1];
            // Example: stops 0 and 100 with value 25 give koeff 0.25. From Silver to WhiteSmoke,
            // red becomes 192 + (245 - 192) * 0.25 = 205.25, truncated to 205. The epsilon test
            // guards the division when two stops are equal.
            double koeff = Math.Abs(upperParameter - lowerParameter) < float.Epsilon ? 0 : 
                (value - lowerParameter) / (upperParameter - lowerParameter);
            int aAlpha = (int) (downColor.A + (upperColor.A  - downColor.A) * koeff);
            int aRed = (int)(downColor.R + (upperColor.R - downColor.R) * koeff);
            int aGreen = (int)(downColor.G + (upperColor.G - downColor.G) * koeff);
            int aBlue = (int)(downColor.B + (upperColor.B - downColor.B) * koeff);
            return ColorExtension.ToRgbString(Color.FromArgb(aAlpha, aRed, aGreen, aBlue));
        }
    }
}
