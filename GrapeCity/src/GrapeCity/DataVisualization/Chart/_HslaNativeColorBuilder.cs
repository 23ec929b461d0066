/*
 * Parses CSS hsl(h,s%,l%) and hsla(h,s%,l%,a) strings into _HslaNativeColor objects, and returns
 * null for any other form so callers can try other parsers. Parsing is purely positional: the text
 * between the prefix and the closing parenthesis is split on commas, and each piece is converted.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

#nullable  enable
namespace GrapeCity.DataVisualization.Chart
{
    public class _HslaNativeColorBuilder : INativeColorBuilder
    {
        public static readonly _HslaNativeColorBuilder _hslaColorBuilder;
        /// <summary>
        /// One shared instance is created here, and _NativeColorBuilder uses it as its second
        /// parser.
        /// </summary>
        static _HslaNativeColorBuilder() {
            _hslaColorBuilder = new _HslaNativeColorBuilder();
        }
        public INativeColor? _build(string cssColor) {
            return (this._buildFromCss(cssColor) as INativeColor);
        }
        protected IHslaNativeColor? _buildFromCss(string cssColor) {
            // The first ')' must be the last character. An "hsla(" string fails this check because
            // its fourth character is 'a', so it reaches the branch below.
            if (StringExtension.indexOf(cssColor, "hsl(") == 0 && StringExtension.indexOf(cssColor, ")") == (cssColor.Length - 1)) {
                var arr = StringExtension.split(StringExtension.substring(cssColor, (double)(4), (double)((cssColor.Length - 1))), ",");
                if (arr.Count == 3) {
                    // For example, "hsl(120,50%,25%)" yields hue 120, saturation 0.5, lightness
                    // 0.25 and alpha 1.
                    return new _HslaNativeColor(Functions.parseFloat(ArrayExtension.@get(arr, 0)), this._parsePercent(ArrayExtension.@get(arr, 1)), this._parsePercent(ArrayExtension.@get(arr, 2)), 1);
                }
                else {
                    return null;
                }
            }
            if (StringExtension.indexOf(cssColor, "hsla(") == 0 && StringExtension.indexOf(cssColor, ")") == (cssColor.Length - 1)) {
                var arr = StringExtension.split(StringExtension.substring(cssColor, (double)(5), (double)((cssColor.Length - 1))), ",");
                if (arr.Count == 4) {
                    return new _HslaNativeColor(Functions.parseFloat(ArrayExtension.@get(arr, 0)), this._parsePercent(ArrayExtension.@get(arr, 1)), this._parsePercent(ArrayExtension.@get(arr, 2)), Functions.parseFloat(ArrayExtension.@get(arr, 3)));
                }
                else {
                    return null;
                }
            }
            return null;
        }
        protected double _parsePercent(string expression) {
            // Only a trailing '%' is accepted. "50%" gives 0.5, while "50" returns NaN, and the
            // caller passes that NaN into the constructor.
            if (StringExtension.lastIndexOf(expression, "%") == expression.Length - 1) {
                return Functions.parseFloat(StringExtension.slice(expression, (double)(0), (double)((expression.Length - 1)))) / 100;
            }
            return double.NaN;
        }
    }
}
