/*
 * Supplies the style for overlay legend symbols. One shared builder instance is created lazily,
 * synchronized on the type, and it builds each style by copying the symbol's own _annotationStyle
 * onto an empty style.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class _OverlayLegendSymbolStyleBuilder:ILegendSymbolStyleBuilder {

        private static ILegendSymbolStyleBuilder _overlayLengoundBuilder;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ILegendSymbolStyleBuilder _overlayLegendSymbolStyleBuilder() {
            if (_overlayLengoundBuilder == null) {
                _overlayLengoundBuilder = new _OverlayLegendSymbolStyleBuilder();
            }
            return _overlayLengoundBuilder;
        }

        public IStyle _buildLegendSymbolStyle(ILegendSymbolView legendSymbolView, IRenderContext context, bool isSymbol) {
            var style = _StyleUtility._buildStyle(null, null, null, null, null, null, null);
            // Only symbols that implement IOverlayLegendSymbolView, such as the ellipse symbol,
            // can be styled here.
            var overlayLengoundView = legendSymbolView as IOverlayLegendSymbolView;
            _StyleUtility._applyAllStyle(style, overlayLengoundView._annotationStyle);
            return style;
        }
    }
}
