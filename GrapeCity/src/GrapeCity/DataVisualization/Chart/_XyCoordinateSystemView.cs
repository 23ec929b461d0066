
/*
 * Provides the view for an x-y coordinate system; all shared behaviour comes from the base view,
 * and this class only chooses its plot list view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyCoordinateSystemView : _BaseCoordinateSystemView<ILayoutView, ICoordinateSystemDefinition, IPlotListView>, IXyCoordinateSystemView
    {
        public _XyCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition definition)
            : base(ownerView, definition)
        {
        }

        /// <summary>
        /// The new plot list view gets this coordinate system view as its owner.
        /// </summary>
        protected override IPlotListView _createPlotListView()
        {
            return new _PlotListView<ICoordinateSystemView>(this);
        }

    }
}
