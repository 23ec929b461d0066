/*
 * Decides whether a plot can be shown as a radial parallel line plot and, if so, builds the view.
 */
namespace GrapeCity.DataVisualization.Chart {
    public class _LineRadialParallelPlotViewBuilder : IPlotViewBuilder {
        /// <summary>
        /// Each failed check returns null instead of throwing. A view is made only when the
        /// definition is parallel, the data is parallel, the option type is "Line", a layout view
        /// exists, and the first value encoding is an IParallelValueEncodingDefinition.
        /// </summary>
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData) {
            if (!(plotDefinition is IParallelPlotDefinition)) {
                return null;
            }
            if (!((object)plotData is IParallelPlotDataModel)) {
                return null;
            }
            if (!(plotDefinition._plotOption.type == "Line")) {
                return null;
            }
            if (layoutView == null) {
                return null;
            }
            IParallelPlotDefinition definition = plotDefinition as IParallelPlotDefinition;
            IValueEncodingDefinition[] valueDefinitions = definition._getValueDefinitions();
            if (valueDefinitions == null || valueDefinitions.Length == 0) {
                return null;
            }
            if (!((object)TypeScript.ArrayExtension.get(valueDefinitions, 0) is IParallelValueEncodingDefinition)) {
                return null;
            }
            return new _LineRadialParallelPlotView<IPlotListLayoutView>(layoutView, definition, plotData as IParallelPlotDataModel);
        }
    }
}
