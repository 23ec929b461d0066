namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Candlestick group view. Represents view for candlestick series.
    /// </summary>
    public class _CandlestickGroupView : _BaseCartesianGroupView<ICartesianPlotView, ICartesianSeriesView> {
        /// <summary>
        /// Initializes a new instance of the _CandlestickGroupView class.
        /// </summary>
        /// <param name="ownerView">Owner view.</param>
        /// <param name="dataModel">Data model.</param>
        public _CandlestickGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel) : base(ownerView, dataModel) {
        }

        /// <summary>
        /// Creates series view for specified data model.
        /// </summary>
        /// <param name="data">Series data model.</param>
        /// <returns>Series view.</returns>
        protected override ICartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data) {
            // Each series in this group gets its own candlestick series view. Passing this makes
            // the group the series view's owner, so every series is drawn as candlesticks within
            // this group.
            return new _CandlestickSeriesView(this, data);
        }
    }
}
