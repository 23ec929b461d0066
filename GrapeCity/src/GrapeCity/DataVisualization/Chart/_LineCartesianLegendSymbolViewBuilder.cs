namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a line scatter chart legend symbol view builder.
    /// </summary>
    public class _LineCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        /// <summary>
        /// Initializes an instance of <see cref="_LineCartesianLegendSymbolViewBuilder"/>.
        /// </summary>
        /// <param name="showSymbols">show symbols.</param>
        /// <param name="useSymbolStyle">use symbol style.</param>
        public _LineCartesianLegendSymbolViewBuilder(bool showSymbols = false,bool useSymbolStyle=true) : base(showSymbols,useSymbolStyle)
        {
        }

        /// <summary>
        /// Returns the legend symbol view.
        /// </summary>
        /// <param name="plotDefinition">a <see cref="IPlotDefinition"/> contains the definition.</param>
        /// <returns>the legend symbol view.</returns>
        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
          // The option is nullable, so an unset value must be told apart from an explicit false.
          bool? symbols = plotDefinition._plotConfigOption.symbols;
          // An unset symbols option counts as false, so markers show in the legend only when
          // symbols is explicitly true.
          bool showSymbols = symbols.HasValue ? symbols.Value : false;
          var symbolView = new _CartesianLineLegendSymbolView(showSymbols);
            ((ILegendSymbolView)symbolView)._setPlotDefinition(plotDefinition);
            return symbolView;
        }
    }
}
