/*
 * Derives lighter tints and darker shades of theme colors that are stored as HTML color strings.
 * The indexer takes a derivation code (0 to 5) and a base color index, and it forwards to
 * GetDerivedColor. GetDerivedColor rejects out-of-range codes with null and passes the base color
 * to ApplyDerivative, which returns an uppercase #RRGGBB string.
 */
using System;
using GrapeCity.ActiveReports.Rdl.Themes;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ThemeColorShading : Colors
    {
        public ThemeColorShading(Colors other)
            :base(other)
        {
        }

        public string this[int derivation, int baseColorIndex]
        {
            get
            {
                return GetDerivedColor(this, derivation, baseColorIndex);
            }
        }

        internal static string GetDerivedColor(Colors colorsProvider, int derivation, int baseColorIndex)
        {
            // Only codes 0 (Base) through 5 (Shade50Percent) are accepted; anything else returns
            // null without looking up the color.
            if (derivation < (int)ColorDerivation.Base || derivation > (int)ColorDerivation.Shade50Percent)
                return null;
            return ApplyDerivative(colorsProvider[baseColorIndex], (ColorDerivation)derivation);
        }

        private enum ColorDerivation
        {
            Base,
            Tint20Percent,
            Tint40Percent,
            Tint60Percent,
            Shade75Percent,
            Shade50Percent,
        }

        private static string ApplyDerivative(string htmlColor, ColorDerivation derivation)
        {
            // A null or empty base color is returned as it is, before any parsing.
            if (String.IsNullOrEmpty(htmlColor))
                return htmlColor;
            var baseColor = HtmlColorConverter.FromHtml(htmlColor);
            var color = baseColor;
            switch (derivation)
            {
                case ColorDerivation.Tint20Percent:
                    // Tint20Percent moves each channel 75% of the way to white: R=64 gives
                    // (255-64)*0.75+64 = 207.25, which rounds to 207 (CF).
                    color = Tint(baseColor, 0.25f * 3);
                    break;
                case ColorDerivation.Tint40Percent:
                    color = Tint(baseColor, 0.25f * 2);
                    break;
                case ColorDerivation.Tint60Percent:
                    color = Tint(baseColor, 0.25f * 1);
                    break;
                case ColorDerivation.Shade75Percent:
                    color = Shade(baseColor, 0.25f * 1);
                    break;
                case ColorDerivation.Shade50Percent:
                    color = Shade(baseColor, 0.25f * 2);
                    break;
                case ColorDerivation.Base:
                    // Base returns the input string unchanged and unparsed, so its original format
                    // is kept.
                    return htmlColor;
            }
            // The result is #RRGGBB in uppercase hex; any alpha in the input is dropped.
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        private static Color Shade(Color color, float derivative)
        {
            // Each channel is scaled by (1 - derivative), e.g. R=200 with 0.5 gives 100 (64).
            // Convert.ToInt32 rounds halves to even, so 0.25 of 255 gives 191.25, which becomes
            // 191.
            return Color.FromArgb(Convert.ToInt32(color.R - color.R * derivative),
                                  Convert.ToInt32(color.G - color.G * derivative),
                                  Convert.ToInt32(color.B - color.B * derivative));
        }

        private static Color Tint(Color color, float derivative)
        {
            // Each channel moves toward 255 by the given fraction, so the result stays within 0 to
            // 255.
            return Color.FromArgb(Convert.ToInt32((255 - color.R) * (derivative) + color.R),
                                  Convert.ToInt32((255 - color.G) * (derivative) + color.G),
                                  Convert.ToInt32((255 - color.B) * (derivative) + color.B));
        }
    }
}
