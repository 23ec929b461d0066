using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Definitions for the trendline overlay.
    /// </summary>
    public class _TrendlineDefinition : _BaseOverlayDefinition<ITrendlineOverlayOption>, ITrendlineDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
    {
        private ILegendDefinition _legendDefinition;
        /// <summary>
        /// The legend definition associated with the trendline, can be null.
        /// </summary>
        public ILegendDefinition _legendOverlayDefinition
        {
            get { return this._legendDefinition; }
            private set { this._legendDefinition = value; }
        }

        public _TrendlineDefinition(IPlotDefinition plotDefinition, ITrendlineOverlayOption option) : base(plotDefinition, option, _NativeExtension._toNonNullEnum(option.display, OverlayDisplay.Front))
        {
            // Every trendline gets its own overlay legend definition, so the property is set after
            // construction.
            _legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }

        /// <summary>
        /// Builds the overlay view for the given plot view.
        /// </summary>
        /// <param name="plotView">Plot view whose overlay type need been built.</param>
        /// <returns>The overlay view of the given plot view.</returns>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Text cartesian plots are checked first because they are also cartesian plot views
            // and must get no trendline.
            if (plotView is ITextCartesianPlotView)
            {
                return null;
            }

            if (plotView is ICartesianPlotView)
            {
                // Only cartesian plot views get a trendline view; all other plot types get null.
                return new _CartesianTrendlineOverlayView(plotView as ICartesianPlotView, this);
            }

            return null;
        }

        /// <summary>
        /// Query a query interface by the interface name.
        /// </summary>
        /// <param name="name">Name of the query interface to be returned.</param>
        /// <returns>The query interface with the specified name, null if no corresponding interface is found.</returns>
        public override IQueryInterface queryInterface(string name)
        {
            // Only the legend items builder is supported; every other name yields null.
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _TrendlineLineOverlayLegendItemsBuilder(this);
            }

            return null;
        }
    }
}
