using static GrapeCity.DataVisualization.Chart._Contracts;
using static GrapeCity.DataVisualization.Chart._ViewUtility;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Candlestick plot view builder.
    /// </summary>
    public class _CandlestickPlotViewBuilder : IPlotViewBuilder {
        /// <summary>
        /// Builds candlestick plot view.
        /// </summary>
        /// <param name="layoutView">Parent layout view.</param>
        /// <param name="plotDefinition">Plot definition.</param>
        /// <param name="plotData">Plot data model.</param>
        /// <returns>Candlestick plot view.</returns>
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData) {
            // Only candlestick plot definitions are handled. The is test is also false for null.
            if (plotDefinition is _CandlestickPlotDefinition) {
                // The as cast yields null, not an exception, when plotData is not a cartesian data
                // model.
                return new _CandlestickPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _CandlestickPlotDefinition, plotData as ICartesianPlotDataModel);
            }
            // Null means this builder built no view for the definition.
            return null;
        }
    }
}
