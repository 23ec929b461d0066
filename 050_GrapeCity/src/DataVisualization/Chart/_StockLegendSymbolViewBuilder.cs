/*
 * Builds stock legend symbol views: each call creates a fresh view bound to the given plot
 * definition, and the constructor flags pass unchanged to the base builder.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _StockLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _StockLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle) { }

        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            _StockLegendSymbolView ret = new _StockLegendSymbolView();
            ((ILegendSymbolView)ret)._setPlotDefinition(plotDefinition);
            return ret;
        }
    }
}
