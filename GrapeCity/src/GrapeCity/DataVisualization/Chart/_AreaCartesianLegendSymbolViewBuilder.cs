/*
 * Builds the legend symbol for area plots, taking symbol visibility from the plot's configuration
 * and binding the new view to that plot definition.
 */
namespace GrapeCity.DataVisualization.Chart
{

    public class _AreaCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _AreaCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true)
            : base(showSymbols, useSymbolStyle)
        {
        }

        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            // A null symbols option counts as false, so symbols stay hidden unless set.
            var showSymbols = plotDefinition._plotConfigOption.symbols ?? false;
            var legendSymbolView = new _CartesianAreaLegendSymbolView(showSymbols);
            legendSymbolView._setPlotDefinition(plotDefinition);
            return legendSymbolView;
        }
    }
}
