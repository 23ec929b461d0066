/*
 * Converts a CSS colour string into a native colour by trying each format parser in turn and
 * returning the first non-null result. It returns null when no parser recognises the text.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

#nullable  enable
namespace GrapeCity.DataVisualization.Chart
{
    public class _NativeColorBuilder : INativeColorBuilder
    {
        public static readonly _NativeColorBuilder _colorBuilder;
        static _NativeColorBuilder() {
            _colorBuilder = new _NativeColorBuilder();
        }
        public INativeColor? _build(string cssColor) {
            INativeColor? nativeColor;
            // The RGBA parser runs first, and the HSL parser sees the string only when this call
            // returns null.
            nativeColor = _RgbaNativeColorBuilder._rgbaColorBuilder._build(cssColor);
            if (nativeColor != null) {
                return nativeColor;
            }
            nativeColor = _HslaNativeColorBuilder._hslaColorBuilder._build(cssColor);
            if (nativeColor != null) {
                return nativeColor;
            }
            return null;
        }
    }
}
