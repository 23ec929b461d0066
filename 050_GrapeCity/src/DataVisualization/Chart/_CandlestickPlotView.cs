using static GrapeCity.DataVisualization.Chart._Utility;
using static GrapeCity.DataVisualization.Chart._Contracts;
using static GrapeCity.DataVisualization.Chart._ViewUtility;

namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Candlestick plot view.
    /// </summary>
    /// <typeparam name="TOwnerView">Owner view type.</typeparam>
    public class _CandlestickPlotView<TOwnerView> : _BaseStockPlotView<TOwnerView>, ICandlestickPlotView where TOwnerView : IPlotListLayoutView {
        /// <summary>
        /// Initializes a new instance of the _CandlestickPlotView class.
        /// </summary>
        /// <param name="layoutView">Owner view.</param>
        /// <param name="definition">Plot definition.</param>
        /// <param name="plotData">Plot data model.</param>
        public _CandlestickPlotView(TOwnerView layoutView, _CandlestickPlotDefinition definition, ICartesianPlotDataModel plotData) : base(layoutView, definition, plotData) {
        }

        /// <summary>
        /// Creates view for specified data model.
        /// </summary>
        /// <param name="data">Data model.</param>
        /// <returns>View.</returns>
        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data) {
            // Called once per data group. Passing this makes the candlestick plot the owner of the
            // group view, so each group and its series views are built as candlesticks under this
            // plot.
            return new _CandlestickGroupView(this, data);
        }
    }
}
