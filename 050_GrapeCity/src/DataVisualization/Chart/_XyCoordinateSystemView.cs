/*
 * Builds the XY coordinate system view, leaving all behaviour to the base class except creating
 * its plot list view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// XY coordinate system view.
    /// </summary>
    public class _XyCoordinateSystemView : _BaseCoordinateSystemView<ILayoutView, ICoordinateSystemDefinition, IPlotListView>,
        IXyCoordinateSystemView
    {
        /// <summary>
        /// The owner and definition go to the base class unchanged.
        /// </summary>
        public _XyCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition definition) : base(ownerView, definition)
        {
        }

        /// <summary>
        /// The plot list view is created with this view as its owner.
        /// </summary>
        protected override IPlotListView _createPlotListView()
        {
            return new _PlotListView<ICoordinateSystemView>(this);
        }
    }
}
