/*
 * Converts chart colors between RGBA and HSLA forms and lightens or darkens them, with CSS string
 * parsing delegated to a shared builder. _toRgba, _toHsla and _tint pick a path by checking which
 * color interface the value implements, and convert through the other form when needed. HSLA hue
 * is kept in degrees (0–360), while the private HslToRgb helper takes hue, saturation and
 * lightness all in 0–1 and returns rounded 0–255 channels. _tint always changes lightness in HSLA
 * space and converts back, so RGBA input comes out as RGBA.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NativeColorUtility
    {
        public static INativeColor _buildNativeColor(string cssColor)
        {
            return _NativeColorBuilder._colorBuilder._build(cssColor);
        }

        /// <summary>
        /// An RGBA input is returned unchanged and an HSLA input is converted; null or any other
        /// color type fails both checks and throws InvalidArgument.
        /// </summary>
        public static IRgbaNativeColor _toRgba(INativeColor color)
        {
            if (color is IRgbaNativeColor)
            {
                return color as IRgbaNativeColor;
            }
            if (color is IHslaNativeColor)
            {
                return _toRgbaFromHsla(color as IHslaNativeColor);
            }

            throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { color });
        }

        public static IHslaNativeColor _toHsla(INativeColor color)
        {
            if (color is IHslaNativeColor)
            {
                return color as IHslaNativeColor;
            }
            if (color is IRgbaNativeColor)
            {
                return _toHslaFromRgba(color as IRgbaNativeColor);
            }

            throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { color });
        }

        /// <summary>
        /// Channels are scaled to 0–1 and lightness is the midpoint of the largest and smallest
        /// channel; for rgb(255,0,0): max 1, min 0, L 0.5, c 1, saturation 1/(1+0) = 1, hue (0-0)/1
        /// = 0, giving 0 degrees.
        /// </summary>
        public static IHslaNativeColor _toHslaFromRgba(IRgbaNativeColor rgba)
        {
            double r = rgba._red / 255d;
            double g = rgba._green / 255d;
            double b = rgba._blue / 255d;

            double maxColor = Math.max(new double[] { r, g, b });
            double min = Math.min(new double[] { r, g, b });
            double hue = 0;
            double saturation = 0;
            double lightness = (maxColor + min) / 2;

            // Gray values have no chroma, so saturation is 0 and hue is set to 0 by convention.
            if (maxColor == min)
            {
                hue = saturation = 0; // hue don't care achromatic
            }
            else
            {
                double c = maxColor - min;
                saturation = lightness > 0.5 ? c / (2 - maxColor - min) : c / (maxColor + min);
                if (maxColor == r)
                {
                    // When red is largest and g < b the raw value is negative; adding 6 wraps it
                    // into 5–6 so hue stays in 0–6.
                    hue = (g - b) / c + (g < b ? 6 : 0);
                }
                else if (maxColor == g)
                {
                    hue = (b - r) / c + 2;
                }
                else if (maxColor == b)
                {
                    hue = (r - g) / c + 4;
                }
                // The 0–6 sector value becomes 0–1 here and is multiplied by 360 at the return to
                // give degrees.
                hue /= 6;
            }

            return new _HslaNativeColor(hue * 360, saturation, lightness, rgba._alpha);
        }

        public static IRgbaNativeColor _toRgbaFromHsla(IHslaNativeColor hsla)
        {
            // Hue is scaled back to 0–1 for HslToRgb, so a hue above 360 or below 0 makes it throw
            // AssertError.
            List<double> n = HslToRgb(hsla._hue / 360, hsla._saturation, hsla._lightness);
            return new _RgbaNativeColor(ArrayExtension.get<double>(n, 0), ArrayExtension.get<double>(n, 1), ArrayExtension.get<double>(n, 2), hsla._alpha);
        }

        public static INativeColor _tint(INativeColor nativeColor, double tint)
        {
            if (nativeColor is IRgbaNativeColor)
            {
                // The RGBA input round-trips through HSLA so the result keeps the caller's color
                // form.
                return _toRgbaFromHsla(_tintHslaNativeColor(_toHslaFromRgba(nativeColor as IRgbaNativeColor), tint));
            }
            if (nativeColor is IHslaNativeColor)
            {
                return _tintHslaNativeColor(nativeColor as IHslaNativeColor, tint);
            }

            throw new RuntimeError(ErrorCode.InvalidArgument, new object[] { nativeColor });
        }

        /// <summary>
        /// A positive tint moves lightness toward 1 by that fraction, a negative one toward 0: L
        /// 0.4 with tint 0.5 gives 0.4 + 0.6 × 0.5 = 0.7, with tint -0.5 gives 0.2. A tint beyond
        /// ±1 yields lightness outside 0–1, which HslToRgb rejects.
        /// </summary>
        public static IHslaNativeColor _tintHslaNativeColor(IHslaNativeColor color, double tint)
        {
            double lightness;
            if (tint >= 0)
            {
                lightness = color._lightness + (1 - color._lightness) * tint;
            }
            else
            {
                lightness = color._lightness * (1 + tint);
            }

            return new _HslaNativeColor(color._hue, color._saturation, lightness, color._alpha);
        }

        private static List<double> HslToRgb(double hue, double saturation, double lightness)
        {
            if (hue < 0 || hue > 1 || saturation < 0 || saturation > 1 || lightness < 0 || lightness > 1)
            {
                throw new AssertError(ErrorCode.HslColorRequired, new object[] { hue, saturation, lightness });
            }

            double red;
            double green;
            double blue;
            if (saturation == 0)
            {
                red = green = blue = lightness;
            }
            else
            {
                // q and p are the highest and lowest channel values for this lightness and
                // saturation; each channel samples the hue curve a third of a turn apart.
                double q = lightness < 0.5 ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
                double p = 2 * lightness - q;
                red = HueToRgb(p, q, hue + 0.3333333333333333);
                green = HueToRgb(p, q, hue);
                blue = HueToRgb(p, q, hue - 0.3333333333333333);
            }

            // Results are scaled to 0–255 and rounded, so an RGBA to HSLA to RGBA round trip lands
            // on whole channel values.
            return new List<double> { Math.round(red * 255), Math.round(green * 255), Math.round(blue * 255) };
        }

        /// <summary>
        /// t is wrapped into 0–1 once, then the curve rises from p to q over the first sixth, holds
        /// q until one half, falls back to p by two thirds, and stays p after.
        /// </summary>
        private static double HueToRgb(double p, double q, double t)
        {
            if (t < 0)
            {
                t++;
            }
            if (t > 1)
            {
                t--;
            }
            if (t < 0.16666666666666666)
            {
                return p + (q - p) * 6 * t;
            }
            if (t < 0.5)
            {
                return q;
            }
            if (t < 0.6666666666666666)
            {
                return p + (q - p) * (0.6666666666666666 - t) * 6;
            }
            return p;
        }
    }
}
