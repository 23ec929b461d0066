namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  _ScrollableCoordinateSystemView.
    /// </summary>
    /// <typeparam name="TOwnerView"></typeparam>
    /// <typeparam name="TDefinition"></typeparam>
    /// <typeparam name="TPlotListView"></typeparam>
    public abstract class _ScrollableCoordinateSystemView<TOwnerView, TDefinition, TPlotListView> : _BaseCoordinateSystemView<ILayoutView, TDefinition, TPlotListView>
        where TOwnerView : ILayoutView
        where TDefinition : ICoordinateSystemDefinition
        where TPlotListView : IPlotListView
    {
        /// <summary>
        /// _ScrollableCoordinateSystemView.
        /// </summary>
        /// <param name="ownerView"></param>
        /// <param name="coordinateSystemDefinition"></param>
        public _ScrollableCoordinateSystemView(
            TOwnerView ownerView,
            TDefinition coordinateSystemDefinition
            )
            : base(ownerView, coordinateSystemDefinition)
        {
        }
    }
}
