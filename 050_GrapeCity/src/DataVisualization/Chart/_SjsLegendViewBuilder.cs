/*
 * Creates itemized legend views, returning null for Size-type legend models and otherwise an
 * SjsItemizedLegendView that carries the option given at construction.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsLegendViewBuilder : _DefaultLegendViewBuilder
	{
		private readonly ISjsLegendViewManagerOption option;
		public _SjsLegendViewBuilder(ISjsLegendViewManagerOption option)
		{
			this.option = option;
		}
		protected override _ItemizedLegendView _createItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel legendModel)
		{
			if (_LegendUtility._isType(legendModel, new LegendType?(LegendType.Size)))
			{
				return null;
			}
			return new SjsItemizedLegendView(plotAreaView, legendModel, this.option);
		}
	}
}
