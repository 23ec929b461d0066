/*
 * Always produces a box symbol view with null arguments, bound to the given plot definition; the
 * two constructor flags are passed only to the base builder.
 */
using GrapeCity.DataVisualization.TypeScript;



namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _HierarchicalLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle) { }

        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition) {
          var legendSymbolView = new _BoxLegendSymbolView(null, null);
          legendSymbolView._setPlotDefinition(plotDefinition);
          return legendSymbolView;
        }
    }
}
