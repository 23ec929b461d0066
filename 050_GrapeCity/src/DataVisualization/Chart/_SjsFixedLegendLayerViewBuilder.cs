/*
 * Gives each plot area a fixed legend layer that shares the option this builder was created with,
 * passing null for the remaining constructor arguments.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsFixedLegendLayerViewBuilder : ILegendLayerViewBuilder
	{
		private readonly ISjsLegendViewManagerOption option;
		public _SjsFixedLegendLayerViewBuilder(ISjsLegendViewManagerOption option)
		{
			this.option = option;
		}
		public ILegendLayerView _buildLegendLayerView(IPlotAreaView plotAreaView, List<ILegendView> legendViews)
		{
			return new _SjsFixedLegendLayerView(plotAreaView, this.option, legendViews, null, null, null, null, null);
		}
	}
}
