/*
 * Chooses the initializer for a merged legend data model. It tests the model against the linear,
 * range and value kinds in that order. On a match, it converts the model's definitions with
 * `ArrayExtension.asArray` and hands them, with the plot area view, to the matching initializer.
 * Any other model yields null. `queryInterface` answers only to the builder interface name.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.DataModel;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using Dt = GrapeCity.DataVisualization.Chart.DataModel;
using Rd = GrapeCity.DataVisualization.Chart.RenderingData;

namespace GrapeCity.DataVisualization.Chart
{
	public class _MergedLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface
    {
		public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend) {
			if (Is._MergedLinearLegendDataModel(legend)) {
				var definitions = ArrayExtension.asArray(((_MergedLinearLegendDataModel)legend)._definitions);
				return new _MergedLinearLegendInitializer(plotAreaView, ((_MergedLinearLegendDataModel)legend), definitions);
			}
			if (Is._MergedRangeLegendDataModel(legend)) {
				var definitions = ArrayExtension.asArray(((_MergedRangeLegendDataModel)legend)._definitions);
				return new _MergedRangeLegendInitializer(plotAreaView, ((_MergedRangeLegendDataModel)legend), definitions);
			}
			if (Is._MergedValueLegendDataModel(legend)) {
				var definitions = ArrayExtension.asArray(((_MergedValueLegendDataModel)legend)._definitions);
				return new _MergedValueLegendInitializer(plotAreaView, ((_MergedValueLegendDataModel)legend), definitions);
			}
			
			// A legend of none of the three merged kinds gets no initializer, so callers must
			// handle null.
			return null;
		}

		public IQueryInterface queryInterface(string name) {
			// This is an exact string match; every other name, including differently cased ones,
			// returns null.
			if (name == "ILegendInitializerBuilder") {
				return this;
			}
			
			return null;
		}
	}
}
