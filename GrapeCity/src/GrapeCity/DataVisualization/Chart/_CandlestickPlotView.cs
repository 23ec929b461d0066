/*
 * Creates the views for candlestick plots as a chain. The builder accepts only a candlestick plot
 * definition and creates a plot view from it. That plot view creates one candlestick group view
 * for each group data model it is given. Each group view in turn creates one candlestick series
 * view for each series data model. Each view is constructed with its creator as its owner, so a
 * series view can reach its group and plot.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _CandlestickGroupView
    /// </summary>
    public class _CandlestickGroupView : _BaseCartesianGroupView<ICartesianPlotView, ICartesianSeriesView>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ownerView">ICartesianPlotView</param>
        /// <param name="dataModel">ICartesianGroupDataModel</param>
        public _CandlestickGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel)
            : base(ownerView, dataModel)
        {
        }

        /// <summary>
        /// _createCartesianSeriesView
        /// </summary>
        protected override ICartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            // The new series view is given this group as its owner, linking the series to its
            // group.
            return new _CandlestickSeriesView(this, data);
        }
    }

    /// <summary>
    /// _CandlestickPlotView
    /// </summary>
    public class _CandlestickPlotView<TOwnerView> : _BaseStockPlotView<TOwnerView>, ICandlestickPlotView
          where TOwnerView : IPlotListLayoutView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="layoutView">TOwnerView</param>
        /// <param name="definition">_CandlestickPlotDefinition</param>
        /// <param name="plotData">ICartesianPlotDataModel</param>
        public _CandlestickPlotView(TOwnerView layoutView, _CandlestickPlotDefinition definition, ICartesianPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
        }

        /// <summary>
        /// _createCartesianGroupView
        /// </summary>
        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            // The new group view is given this plot view as its owner, linking the group to its
            // plot.
            return new _CandlestickGroupView(this, data);
        }
    }

    /// <summary>
    /// _CandlestickPlotViewBuilder
    /// </summary>
    public class _CandlestickPlotViewBuilder : IPlotViewBuilder
    {
        /// <summary>
        /// _buildPlotView
        /// </summary>
        public IPlotView _buildPlotView(IPlotListLayoutView layoutView, IPlotDefinition plotDefinition, IPlotDataModel plotData)
        {
            // Only a candlestick plot definition is built here; any other definition type reaches
            // the null return below.
            if (plotDefinition is _CandlestickPlotDefinition)
            {
                // The owner type argument is the list layout view interface itself, so any layout
                // view the caller passes fits.
                return new _CandlestickPlotView<IPlotListLayoutView>(layoutView, plotDefinition as _CandlestickPlotDefinition, plotData as ICartesianPlotDataModel);
            }
            // Null tells the caller that this builder made no view for the given definition.
            return null;
        }
    }
}
