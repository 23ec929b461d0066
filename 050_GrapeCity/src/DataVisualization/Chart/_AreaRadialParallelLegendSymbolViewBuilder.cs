/*
 * Supplies the legend swatch for the radial parallel area plot. It creates an area legend symbol
 * view and binds it to the plot definition passed in.
 */
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AreaRadialParallelLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
		/// <param name="showSymbols"></param>
		/// <param name="useSymbolStyle"></param>
		public _AreaRadialParallelLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
		{

		}

		/// <param name="plotDefinition"></param>
		/// <returns></returns>
		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			// The constructor's showSymbols and useSymbolStyle are not used here; the area symbol
			// view always gets false and two nulls.
			ILegendSymbolView symbolView = new _AreaLegendSymbolView(false, null, null);

			symbolView._setPlotDefinition(plotDefinition);

			return symbolView;
		}
	}
}
