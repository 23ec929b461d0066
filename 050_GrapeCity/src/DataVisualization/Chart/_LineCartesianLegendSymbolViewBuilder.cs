/*
 * Builds the legend symbol for line plots from the plot's own symbols setting, treating an unset
 * value as false. It then attaches the plot definition to the new view before returning it.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
		public _LineCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
		{
		}

		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			bool showSymbols = ((plotDefinition._plotConfigOption.symbols != null) ? plotDefinition._plotConfigOption.symbols.Value : false);
			var pd = new _CartesianLineLegendSymbolView(showSymbols);
			((ILegendSymbolView)pd)._setPlotDefinition(plotDefinition);
			return pd;
		}
	}
}
