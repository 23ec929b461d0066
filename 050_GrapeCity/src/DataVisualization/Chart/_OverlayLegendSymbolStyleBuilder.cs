/*
 * Supplies the style builder used by overlay legend symbols as a single lazily created shared
 * instance. Its style building starts from a new style and copies in the symbol's annotation
 * style.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayLegendSymbolStyleBuilder:ILegendSymbolStyleBuilder
    {
        static ILegendSymbolStyleBuilder s_overlayLegendStyleBuilder;
        
        /// <summary>
        /// Synchronized makes the check and creation one atomic step, so concurrent first calls
        /// still share one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendSymbolStyleBuilder _overlayLegendSymbolStyleBuilder()
        {
            return s_overlayLegendStyleBuilder ?? (s_overlayLegendStyleBuilder = new _OverlayLegendSymbolStyleBuilder());
        }

        /// <summary>
        /// The context and isSymbol arguments do not affect the result; only the symbol's
        /// annotation style does.
        /// </summary>
        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context,
            bool isSymbol)
        {
            var overlaylegendsymbolview = legendSymbolView as IOverlayLegendSymbolView;
            var style = _StyleUtility._buildStyle();
            _StyleUtility._applyAllStyle(style, overlaylegendsymbolview._annotationStyle);
            return style;
        }
    }
}
