/*
 * Builds the legend symbol for parallel line plots as a line symbol. It uses the parallel color
 * and line style builders and attaches the plot definition to the symbol it returns.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParallelLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _LineXyParallelLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true)
          : base(showSymbols, useSymbolStyle)
        {
        }

        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            bool? nullable = plotDefinition._plotConfigOption.symbols;
            // An unset symbols flag counts as false, so the line symbol is then built with symbols
            // turned off.
            if (!nullable.HasValue)
                nullable = new bool?(false);
            _LineLegendSymbolView legendSymbolView = new _LineLegendSymbolView(nullable.Value, _ParallelLegendSymbolColorBuilder._legendSymbolColorBuilder(), _ParallelLineLegendSymbolStyleBuilder._legendSymbolStyleBuilder());
            ((ILegendSymbolView)legendSymbolView)._setPlotDefinition(plotDefinition);
            return legendSymbolView;
        }
    }
}
