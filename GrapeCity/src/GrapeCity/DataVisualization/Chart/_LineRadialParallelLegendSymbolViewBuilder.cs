/*
 * Supplies legend symbols for parallel line plots: each call creates a line legend symbol view,
 * binds the given plot definition to it and returns it.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart;

	public class _LineRadialParallelLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{

		public _LineRadialParallelLegendSymbolViewBuilder(bool showSymbols=false, bool useSymbolStyle=true):base(showSymbols, useSymbolStyle){
		}
		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition){
			// Fixed arguments are passed here; the showSymbols and useSymbolStyle flags given to
			// the constructor are not read.
			IView view=(IView)(new _LineLegendSymbolView(false, null, null));
			((ILegendSymbolView)view)._setPlotDefinition(plotDefinition);
			return (ILegendSymbolView)view;
		}
	}
}
