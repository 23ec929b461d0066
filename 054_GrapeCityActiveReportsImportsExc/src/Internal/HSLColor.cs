/*
 * Holds hue, saturation and lightness, each as a fraction, and converts them back to an opaque RGB
 * color. ColorExtensions.ToHsl builds these values and changes Lightness before calling HslToRgb.
 */
using System;
using System.Drawing;


namespace GrapeCity.ActiveReports.Imports.Excel.Internal
{
    internal class HslColor
    {
        public double Hue { get; set; }
        public double Saturation { get; set; }
        public double Lightness { get; set; }

        public HslColor(double hue, double saturation, double lightness)
        {
            Hue = hue;
            Saturation = saturation;
            Lightness = lightness;
        }

        public Color HslToRgb()
        {
            double r = 0, g = 0, b = 0;

            // Lightness at or below 0 gives black and at or above 1 gives white, whatever the hue.
            if (Lightness <= 0.0)
            {
                r = g = b = 0.0;
            }
            else if (Lightness >= 1.0)
            {
                r = g = b = 1.0;
            }
            else
            {
                // Hue times 6 picks one of six sectors i, with f the position inside it, and a hue
                // of 1.0 wraps to sector 0.
                var hue = Hue * 6.0 % 6.0;
                var i = (int)hue;
                var f = hue - i;
                // t1 is the largest channel and p1 the smallest, while t2 and p2 ramp between them
                // across the sector. For H 0, S 1, L 0.5: q1 0.5, t1 1, p1 0, p2 0, giving red.
                var q1 = Lightness <= 0.5 ? Saturation * Lightness : Saturation * (1.0 - Lightness);
                var t1 = Lightness + q1;
                var p1 = Lightness - q1;
                var t2 = t1 - (t1 - p1) * f;
                var p2 = p1 + (t1 - p1) * f;

                switch (i)
                {
                    case 0: r = t1; g = p2; b = p1; break;
                    case 1: r = t2; g = t1; b = p1; break;
                    case 2: r = p1; g = t1; b = p2; break;
                    case 3: r = p1; g = t2; b = t1; break;
                    case 4: r = p2; g = p1; b = t1; break;
                    case 5: r = t1; g = p1; b = t2; break;
                }
            };

            // Channels are rounded to the nearest value from 0 to 255.
            var rTemp = Math.Round(r * 255.0);
            var gTemp = Math.Round(g * 255.0);
            var bTemp = Math.Round(b * 255.0);

            return Color.FromArgb((int)rTemp, (int)gTemp, (int)bTemp);
        }
    }
}
