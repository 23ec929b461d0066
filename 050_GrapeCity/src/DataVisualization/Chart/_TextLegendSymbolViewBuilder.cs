/*
 * Builds the legend symbol view for a plot, passing it the plot config's symbols flag and then the
 * plot definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _TextLegendSymbolViewBuilder
    /// </summary>
    public class _TextLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _TextLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
        {
        }

        /// <summary>
        /// _buildLegendSymbolView
        /// </summary>
        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            // An unset symbols option counts as false.
            var symbols = plotDefinition._plotConfigOption.symbols.HasValue ? plotDefinition._plotConfigOption.symbols.Value : false;
            var legendSymbol = new _TextLegendSymbolView(symbols);
            ((ILegendSymbolView)legendSymbol)._setPlotDefinition(plotDefinition);
            return legendSymbol;
        }
    }
}
