/*
 * Supplies legend symbols for hierarchical plots: each call creates a new box symbol view with
 * both constructor arguments null and binds it to the given plot definition. The two flags are
 * used only in the call to the base constructor.
 */
using System;
using _Array = System.Array;
using _String = System.String;
using _Function = System.Func<object[], object>;
using _Error = System.Exception;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _HierarchicalLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
        {
        }
        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            var legendSymbolView = new _BoxLegendSymbolView(null, null);
            legendSymbolView._setPlotDefinition(plotDefinition);
            return legendSymbolView;
        }
    }
}
