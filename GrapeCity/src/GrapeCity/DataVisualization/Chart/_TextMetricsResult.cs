/*
 * Caches multi-line text measurements from a render object, keyed by the string, and throws away
 * all entries whenever the render's font size, family, weight or style differs from the last font
 * seen.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextMetricsResult : ITextMetricsResult {
        private string fontSize;
        private string fontFamily;
        private string fontWeight;
        private FontStyle? fontStyle;
        private Dictionary<string, TextLayoutMetrics> cache;

        public _TextMetricsResult() {
            this.cache = new Dictionary<string, TextLayoutMetrics>();
        }

        public IMultiLineStringMetricsResult measureMultiLineString(IRender render, string s, double width, TextOverflow overflow, List<string> separators = null) {
            // A cached result is reused only for the same font and overflow mode, and then only if
            // the width matches the stored width or the measured width, or if overflow is Clip,
            // where width is ignored.
            if (this.fontSize == render.fontSize && this.fontFamily == render.fontFamily && this.fontWeight == render.fontWeight && this.fontStyle == render.fontStyle) {
                if (_Util.hasKey(this.cache, s)) {
                    var cachedValue = this.cache[s];

                    if (
                        cachedValue.Overflow == overflow &&
                        (cachedValue.Width == width ||
                        width == cachedValue.Metrics.size.width ||
                        overflow == TextOverflow.Clip)
                    ) {
                        return cachedValue.Metrics;
                    }
                }
            }
            else {
                this.fontSize = render.fontSize;
                this.fontFamily = render.fontFamily;
                this.fontWeight = render.fontWeight;
                this.fontStyle = render.fontStyle;

                // Sizes measured under the previous font would be wrong, so the whole cache is
                // replaced.
                this.cache = new Dictionary<string, TextLayoutMetrics>();
            }

            var value = render.measureMultiLineString(s, width, overflow, separators);

            // Overwrites any older entry for s; separators are not part of the key.
            this.cache[s] = new TextLayoutMetrics(width, overflow, value);

            return value;
        }
    }
}
