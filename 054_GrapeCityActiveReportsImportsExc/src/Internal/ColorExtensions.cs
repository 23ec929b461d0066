/*
 * Lightens or darkens a color by scaling its HSL lightness, and strips a two-character prefix from
 * color strings. ToHsl converts to HSL, and HslColor.HslToRgb converts the adjusted value back.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Imports.Excel.Internal
{
    internal static class ColorExtensions
    {
        /// <summary>
        /// A non-negative amount scales lightness up by that fraction and a negative one scales it
        /// down: lightness 0.4 becomes 0.5 with 0.25 and 0.3 with -0.25.
        /// </summary>
        public static Color Tint(this Color color, double amount)
        {
            if (!(amount < 0))
                return Increase(color, (float)amount);
            return Decrease(color, -(float)amount);
        }

        private static Color Decrease(Color c, float amount)
        {
            var hslColor = c.ToHsl();
            // The result is clamped to the range 0 to 1.
            hslColor.Lightness -= hslColor.Lightness * amount;
            if (hslColor.Lightness > 1)
                hslColor.Lightness = 1;
            else if (hslColor.Lightness <= 0)
                hslColor.Lightness = 0;

            return hslColor.HslToRgb();
        }

        private static Color Increase(Color c, float amount)
        {
            var hslColor = c.ToHsl();
            hslColor.Lightness += hslColor.Lightness * amount;
            if (hslColor.Lightness > 1)
                hslColor.Lightness = 1;
            else if (hslColor.Lightness <= 0)
                hslColor.Lightness = 0.1f;
            return hslColor.HslToRgb();
        }

        /// <summary>
        /// Hue is returned as a fraction of a full turn in [0, 1). For (255, 0, 0): cmax 1, cmin 0,
        /// l 0.5, s = 0.5 * 1 / 0.5 = 1, h = br - gr = 0.
        /// </summary>
        internal static HslColor ToHsl(this Color c)
        {
            double red = c.R / 255f;
            double green = c.G / 255f;
            double blue = c.B / 255f;

            var cmax = Math.Max(red, Math.Max(green, blue));
            var cmin = Math.Min(red, Math.Min(green, blue));

            var delta = cmax - cmin;
            var l = (cmax + cmin) / 2;
            var s = 0d;

            if (0 < l && l < 1)
            {
                var d = l <= 0.5 ? l : 1 - l;
                s = 0.5 * delta / d;
            }

            var h = 0d;

            if (cmax > 0 && delta > 0)
            {
                var rr = (cmax - red) / delta;
                var gr = (cmax - green) / delta;
                var br = (cmax - blue) / delta;

                if (red == cmax)
                    h = br - gr;
                else if (green == cmax)
                    h = rr - br + 2;
                else
                    h = gr - rr + 4;

                if (h < 0)
                    h += 6;

                h = h / 6;
            }

            return new HslColor(h, s, l);
        }

        /// <summary>
        /// An 8-character value loses its first two characters, and a 6-character one is returned
        /// unchanged.
        /// </summary>
        internal static string StripAlphaPrefix(this string color)
        {
            return color.Length > 7 ? color.Remove(0, 2) : color;
        }

    }
}
