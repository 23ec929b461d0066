/*
 * Parses CSS color strings into RGBA colors, returning null instead of throwing for forms it does
 * not recognize. A color name is first translated through the named-color table, transparency
 * keywords give a fully transparent black, and the text is then tried as #rgb, #rrggbb, rgba(...)
 * and rgb(...) in that order. The builder holds no state, so one shared instance is exposed for
 * reuse.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RgbaNativeColorBuilder : INativeColorBuilder
    {
        public static readonly _RgbaNativeColorBuilder _rgbaColorBuilder = new _RgbaNativeColorBuilder();

        public INativeColor _build(string cssColor)
        {
            return this._buildFromCssColor(cssColor);
        }

        protected IRgbaNativeColor _buildFromCssColor(string cssColor)
        {
            // A null result means the text is not a known name, so the raw string is parsed as
            // given.
            string color = _NamedNativeColor._namedNativeColor._toCssRgbaColor(cssColor);
            if (color == null)
            {
                color = cssColor;
            }

            // Only this check uses the lowercased text; the later prefixes are matched
            // case-sensitively, so "RGB(1,2,3)" returns null.
            if (_Utility._isStringColorTransparent(StringExtension.toLowerCase(color)))
            {
                return new _RgbaNativeColor(0, 0, 0, 0);
            }

            if (StringExtension.indexOf(color, "#") == 0)
            {
                // The short hex form doubles each digit: "#f80" reads "ff", "88", "00", giving
                // 255, 136, 0 with alpha 1.
                if (color.Length == 4)
                {
                    return new _RgbaNativeColor(
                        Functions.parseInt(StringExtension.charAt(color, 1) + StringExtension.charAt(color, 1), 16),
                        Functions.parseInt(StringExtension.charAt(color, 2) + StringExtension.charAt(color, 2), 16),
                        Functions.parseInt(StringExtension.charAt(color, 3) + StringExtension.charAt(color, 3), 16),
                        1);
                }

                // Hex strings of length 2, 3, 5 or 6 are rejected; from length 7 on only the first
                // six digits are read, so any extra digits such as a trailing alpha pair are
                // ignored.
                if (color.Length < 7)
                {
                    return null;
                }

                return new _RgbaNativeColor(
                    Functions.parseInt(StringExtension.substr(color, 1, 2), 16),
                    Functions.parseInt(StringExtension.substr(color, 3, 2), 16),
                    Functions.parseInt(StringExtension.substr(color, 5, 2), 16),
                    1);
            }

            // The first ")" must be the last character, and the text between "rgba(" and it is
            // split on commas.
            if (StringExtension.indexOf(color, "rgba(") == 0 && StringExtension.indexOf(color, ")") == color.Length - 1)
            {
                List<string> parts = StringExtension.split(StringExtension.substring(color, 5, color.Length - 1), ",");
                // Exactly four parts are required; the color channels are parsed as base-10
                // integers and the fourth part as a float alpha.
                if (parts.Count != 4)
                {
                    return null;
                }

                return new _RgbaNativeColor(
                    Functions.parseInt(ArrayExtension.get<string>(parts, 0), 10),
                    Functions.parseInt(ArrayExtension.get<string>(parts, 1), 10),
                    Functions.parseInt(ArrayExtension.get<string>(parts, 2), 10),
                    Functions.parseFloat(ArrayExtension.get<string>(parts, 3)));
            }

            if (StringExtension.indexOf(color, "rgb(") == 0 && StringExtension.indexOf(color, ")") == color.Length - 1)
            {
                // Same as rgba, but exactly three parts are required and alpha is fixed at 1.
                List<string> parts = StringExtension.split(StringExtension.substring(color, 4, color.Length - 1), ",");
                if (parts.Count != 3)
                {
                    return null;
                }

                return new _RgbaNativeColor(
                    Functions.parseInt(ArrayExtension.get<string>(parts, 0), 10),
                    Functions.parseInt(ArrayExtension.get<string>(parts, 1), 10),
                    Functions.parseInt(ArrayExtension.get<string>(parts, 2), 10),
                    1);
            }

            // Any other form, for example hsl(...) or an unknown name, yields null.
            return null;
        }
    }
}
