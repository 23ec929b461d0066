/*
 * Builds the legend symbol for radial parallel area plots: each call returns a new area legend
 * symbol view bound to the plot definition passed in.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AreaRadialParallelLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _AreaRadialParallelLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true)
            : base(showSymbols, useSymbolStyle)
        {
        }

        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            ILegendSymbolView view1 = new _AreaLegendSymbolView(false, null, null);
            view1._setPlotDefinition(plotDefinition);
            return view1;
        }
    }
}
