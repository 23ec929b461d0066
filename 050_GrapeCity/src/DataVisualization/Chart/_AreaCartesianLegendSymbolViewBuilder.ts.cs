/*
 * Builds the legend symbol for area plots: the plot's symbols option, with an unset value read as
 * false, picks the area symbol view, which is then tied to the plot definition.
 */
using GrapeCity.DataVisualization.Chart.Legend.Views;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AreaCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
		public _AreaCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle=true)
			: base(showSymbols, useSymbolStyle)
		{
		}

		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			var plotSymbols = plotDefinition._plotConfigOption.symbols;
			// A missing symbols option means the legend shows no symbols for this plot.
			if (plotSymbols == null)
			{
				plotSymbols = false;
			}
			ILegendSymbolView symbolView=new _CartesianAreaLegendSymbolView(plotSymbols.Value);
			symbolView._setPlotDefinition(plotDefinition);
			return symbolView;
		}
	}
}
