/*
 * Places an overlay item in a cartesian plot by tying it to its overlay view and overlay group
 * view. Its parent view is the overlay's cartesian plot view, captured once at construction. The
 * axis-swap flag and the cartesian group view are read through at each call.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianOverlayItemView<TOverlayView> : _BaseOverlayItemView<TOverlayView>, ICartesianOverlayItemView where TOverlayView : ICartesianOverlayView
    {

        protected readonly ICartesianOverlayGroupView _overlayGroupView;
        public _CartesianOverlayItemView(TOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView)
        {
            this._overlayGroupView = overlayGroupView;
            // The parent is fixed here; later plot changes do not update it.
            this.___parentView = overlayView._getCartesianPlotView();
        }

        protected bool _swapAxes()
        {
            TOverlayView ownerView = this._ownerView;
            return ownerView._getCartesianPlotView()._swapAxes();
        }

        protected IView ___parentView;
        public override IView _getParentView()
        {
            return this.___parentView;
        }

        public ICartesianGroupView _getCartesianGroupView()
        {
            return this._overlayGroupView._getCartesianGroupView();
        }

        public override IOverlayView _getOverlayView()
        {
            return this._ownerView;
        }
    }
}
