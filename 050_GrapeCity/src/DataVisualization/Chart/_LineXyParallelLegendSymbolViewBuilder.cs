/*
 * Builds the legend symbol for parallel line plots: a line symbol with parallel color and style
 * builders.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _LineXyParallelLegendSymbolViewBuilder : _LegendSymbolViewBuilder {
        public _LineXyParallelLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle) {
        }

        /// <summary>
        /// Whether markers show comes from the plot's config symbols option, treated as false when
        /// unset, not from the constructor arguments.
        /// </summary>
        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition) {
            bool? symbols = plotDefinition._plotConfigOption.symbols;
            if (!symbols.HasValue) {
                symbols = new bool?(false);
            }
            _LineLegendSymbolView symbolView = new _LineLegendSymbolView(symbols.Value, _ParallelLegendSymbolColorBuilder._legendSymbolColorBuilder(), _ParallelLineLegendSymbolStyleBuilder._legendSymbolStyleBuilder());
            ((ILegendSymbolView) symbolView)._setPlotDefinition(plotDefinition);
            return symbolView;
        }
    }
}
