/*
 * Builds the legend symbol for scatter plots: each call creates a new cartesian scatter symbol
 * view and binds it to the given plot definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ScatterCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
		public _ScatterCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true)
			: base(showSymbols, useSymbolStyle)
		{
		}

		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			ILegendSymbolView legendSymbolView = new _CartesianScatterLegendSymbolView();
			legendSymbolView._setPlotDefinition(plotDefinition);

			return legendSymbolView;
		}
	}
}
