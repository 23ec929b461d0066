/*
 * Builds the legend symbol for radial parallel line plots by creating a line legend symbol view
 * and binding it to the plot definition it is asked about.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineRadialParallelLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _LineRadialParallelLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
        {
        }

        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            // Each call creates a new view, so no legend symbol view is shared between plot
            // definitions.
            ILegendSymbolView view = new _LineLegendSymbolView(false);
            view._setPlotDefinition(plotDefinition);
            return view;
        }
    }
}
