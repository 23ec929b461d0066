/*
 * Turns CSS color strings into RGBA color objects, converts colors between RGBA and HSLA form, and
 * lightens or darkens them. `_RgbaNativeColorBuilder` first maps named colors through
 * `_NamedNativeColor`, then parses transparent keywords, hex, `rgb()` and `rgba()` text.
 * `_NativeColorUtility` builds colors through `_NativeColorBuilder._colorBuilder` and converts
 * between the two forms. Tinting an RGBA color goes RGBA to HSLA, adjusts lightness, then goes
 * back to RGBA. HSLA objects hold hue in degrees, saturation and lightness in 0..1, and RGB
 * channels in 0..255.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RgbaNativeColorBuilder : INativeColorBuilder
    {
        /// <summary>
        /// The builder holds no fields, so this one shared instance can serve every caller.
        /// </summary>
        public static readonly _RgbaNativeColorBuilder _rgbaColorBuilder = new _RgbaNativeColorBuilder();

        public INativeColor _build(string cssColor)
        {
            return this._buildFromCssColor(cssColor);
        }

        protected IRgbaNativeColor _buildFromCssColor(string cssColor)
        {
            // When the input is not a known color name this yields null, and the original text is
            // parsed as written.
            string _cssColor = _NamedNativeColor._namedNativeColor._toCssRgbaColor(cssColor);

            if (_cssColor == null) _cssColor = cssColor;

            switch (_cssColor)
            {
                // Only this check lowercases the text; the cases below match their prefixes
                // exactly as written.
                case var color when _Utility._isStringColorTransparent(color.toLowerCase()):
                    return new _RgbaNativeColor(0, 0, 0, 0);
                // Short hex form: each digit is doubled, so "#f80" reads as ff, 88, 00, giving
                // 255, 136, 0 with alpha 1.
                case var color when color.indexOf("#") == 0 && (color.Length == 4):
                    return new _RgbaNativeColor(Functions.parseInt(color.charAt(1) + color.charAt(1), 16), Functions.parseInt(color.charAt(2) + color.charAt(2), 16), Functions.parseInt(color.charAt(3) + color.charAt(3), 16), 1);
                // Only the six digits after "#" are read, so any characters past them are ignored
                // and alpha stays 1. For example, "#1a2b3c" gives 26, 43, 60.
                case var color when color.indexOf("#") == 0 && (color.Length >= 7):
                    return new _RgbaNativeColor(Functions.parseInt(color.substr(1,2), 16), Functions.parseInt(color.substr(3,2), 16), Functions.parseInt(color.substr(5,2), 16), 1);
                // The first ")" must be the last character, so text after the closing parenthesis
                // falls through to null.
                case var color when color.indexOf("rgba(") == 0 && color.indexOf(")") == color.Length - 1:
                    var rgbaMatches = color.substring(5, color.Length - 1).split(","); // Remove the rgba( and ) and split into array by comma.

                    // A wrong number of parts yields null rather than an error.
                    if(rgbaMatches.Count != 4) return null;

                    return new _RgbaNativeColor(Functions.parseInt(rgbaMatches[0], 10), Functions.parseInt(rgbaMatches[1], 10), Functions.parseInt(rgbaMatches[2], 10), Functions.parseFloat(rgbaMatches[3]));
                case var color when color.indexOf("rgb(") == 0 && color.indexOf(")") == color.Length - 1:
                    var rgbMatches = color.substring(4, color.Length - 1).split(","); // Remove the rgb( and ) and split into array by comma.

                    if(rgbMatches.Count != 3) return null;

                    return new _RgbaNativeColor(Functions.parseInt(rgbMatches[0], 10), Functions.parseInt(rgbMatches[1], 10), Functions.parseInt(rgbMatches[2], 10), 1);
                // Unrecognised text yields null, so callers of `_build` can receive null.
                default:
                    return null;
            }
        }
    }

    public class _NativeColorUtility
    {
        public static INativeColor _buildNativeColor(string cssColor)
        {
            return _NativeColorBuilder._colorBuilder._build(cssColor);
        }

        /// <summary>
        /// A color already in RGBA form is returned as is; only HSLA is converted, and any other
        /// type throws.
        /// </summary>
        public static IRgbaNativeColor _toRgba(INativeColor color)
        {
            switch (color)
            {
                case var value when value is IRgbaNativeColor:
                    return value as IRgbaNativeColor;
                case var value when value is IHslaNativeColor:
                    return _toRgbaFromHsla(value as IHslaNativeColor);
                default:
                    throw new RuntimeError(ErrorCode.InvalidArgument, color);
            }
        }

        public static IHslaNativeColor _toHsla(INativeColor color)
        {
            switch (color)
            {
                case var value when value is IHslaNativeColor:
                    return value as IHslaNativeColor;
                case var value when value is IRgbaNativeColor:
                    return _toHslaFromRgba(value as IRgbaNativeColor);
                default:
                    throw new RuntimeError(ErrorCode.InvalidArgument, color);
            }
        }

        public static IHslaNativeColor _toHslaFromRgba(IRgbaNativeColor rgba)
        {
            // Channels are scaled to 0..1. For rgb(255,0,0), max=1, min=0, c=1 and l=0.5, so the
            // hue comes out as 0 and the saturation as 1.
            double normalizedR = rgba._red / 255.0, normalizedG = rgba._green / 255.0, normalizedB = rgba._blue / 255.0;
            double max = Math.max(normalizedR, normalizedG, normalizedB), min = Math.min(normalizedR, normalizedG, normalizedB), c = max - min, l = (max + min) / 2.0, h = 0.0, s = 0.0;
            // The first guard catches greys (c = 0), which keeps the divisions by c below from
            // dividing by zero.
            switch (c)
            {
                case double _ when max == min:
                    h = s = 0;
                    break;
                case double _ when max == normalizedR:
                    // Adding 6 keeps the hue sector non-negative. For example, magenta
                    // rgb(255,0,255) gives -1 + 6 = 5, which becomes 300 degrees.
                    h = (normalizedG - normalizedB) / c + (normalizedG < normalizedB ? 6 : 0);
                    break;
                case double _ when max == normalizedG:
                    h = (normalizedB - normalizedR) / c + 2;
                    break;
                case double _ when max == normalizedB:
                    h = (normalizedR - normalizedG) / c + 4;
                    break;
            }
            switch (c)
            {
                case double _ when max == min:
                    break;
                // Above half lightness the saturation is measured against the distance to white
                // instead of to black.
                case double _ when l > 0.5:
                    s = c / (2.0 - max - min);
                    break;
                default:
                    s = c / (max + min);
                    break;
            }
            // The hue moves from sectors 0..6 to the range 0..1, and then to degrees on the next
            // line.
            h /= 6.0;
            return new _HslaNativeColor(h * 360, s, l, rgba._alpha);
        }

        public static IRgbaNativeColor _toRgbaFromHsla(IHslaNativeColor hsla)
        {
            // The hue is scaled to the 0..1 range that `_hslToRgb` checks; a hue above 360 degrees
            // throws there.
            var rgb = _hslToRgb(hsla._hue / 360.0, hsla._saturation, hsla._lightness);
            return new _RgbaNativeColor(rgb[0], rgb[1], rgb[2], hsla._alpha);
        }

        public static INativeColor _tint(INativeColor nativeColor, double tint)
        {
            switch (nativeColor)
            {
                case var value when value is IHslaNativeColor:
                    return _tintHslaNativeColor(value as IHslaNativeColor, tint);
                case var value when value is IRgbaNativeColor:
                    return _toRgbaFromHsla(_tintHslaNativeColor(_toHslaFromRgba(value as IRgbaNativeColor), tint));
                default:
                    throw new RuntimeError(ErrorCode.InvalidArgument, nativeColor);
            }
        }

        /// <summary>
        /// A non-negative tint moves lightness toward 1 by that fraction: l=0.4 with tint 0.5 gives
        /// 0.7. A negative tint scales toward 0: tint -0.5 gives 0.2. A tint beyond -1..1 can push
        /// lightness out of range, and that makes `_hslToRgb` throw.
        /// </summary>
        public static IHslaNativeColor _tintHslaNativeColor(IHslaNativeColor color, double tint)
        {
            double l = default(double);
            switch (tint)
            {
                case var value when value >= 0:
                    l = color._lightness + (1 - color._lightness) * tint;
                    break;
                default:
                    l = color._lightness * (1 + tint);
                    break;
            }
            return new _HslaNativeColor(color._hue, color._saturation, l, color._alpha);
        }

        private static List<double> _hslToRgb(double hue, double saturation, double lightness)
        {
            // All three inputs must lie in 0..1, so callers must pass the hue already divided by
            // 360.
            if (hue < 0d || hue > 1d) throw new AssertError(ErrorCode.HslColorRequired, hue, saturation, lightness);
            if (saturation < 0d || saturation > 1d) throw new AssertError(ErrorCode.HslColorRequired, hue, saturation, lightness);
            if (lightness < 0d || lightness > 1d) throw new AssertError(ErrorCode.HslColorRequired, hue, saturation, lightness);

            double red, green, blue;
            if (saturation == 0d)
            {
                red = green = blue = lightness;
            }
            else
            {
                // p is the highest channel value and q the lowest. For h=0, s=1 and l=0.5, p=1 and
                // q=0.
                var p = lightness < 0.5 ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
                var q = 2 * lightness - p;
                // Red samples one third ahead of the hue and blue one third behind. At h=0 that
                // gives red 1, green 0 and blue 0.
                red = _hueToRgb(q, p, hue + 0.33333333333333331);
                green = _hueToRgb(q, p, hue);
                blue = _hueToRgb(q, p, hue - 0.33333333333333331);
            }
            // Channels are rounded to whole numbers in 0..255.
            return new List<double>{Math.round(red * 255), Math.round(green * 255), Math.round(blue * 255)};
        }

        private static double _hueToRgb(double m1, double m2, double h)
        {
            // Inputs lie in -1/3..4/3, so a single shift brings h back into 0..1.
            if (h < 0d) ++h;
            if (h > 1d) --h;
            // The first sixth ramps up from m1, the middle returns m2, the sixth after two thirds
            // ramps back down, and the rest returns m1.
            if (h < 0.16666666666666666) return m1 + (m2 - m1) * 6 * h;
            if (h < 0.5) return m2;
            if (h < 0.66666666666666663) return m1 + (m2 - m1) * (0.66666666666666663 - h) * 6;
            return m1;
        }
    }
}
