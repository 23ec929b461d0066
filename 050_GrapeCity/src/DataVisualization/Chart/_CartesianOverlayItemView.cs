/*
 * Ties an overlay item to a cartesian overlay and its group view. The item reports the overlay's
 * cartesian plot view as its parent and asks the owning overlay's plot view about axis swapping.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _CartesianOverlayItemView<TOverlayView> : _BaseOverlayItemView<TOverlayView>, ICartesianOverlayItemView
		where TOverlayView : ICartesianOverlayView
	{
		protected readonly ICartesianOverlayGroupView _overlayGroupView;

		protected IView ___parentView;

		public _CartesianOverlayItemView(TOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView)
		{
			this._overlayGroupView = overlayGroupView;
			// The parent is read once here, so later changes to the overlay's plot view are not
			// reflected.
			this.___parentView = overlayView._getCartesianPlotView();
		}

		protected bool _swapAxes()
		{
			// This is read from the owner's plot view on each call rather than cached.
			return (_ownerView._getCartesianPlotView()._swapAxes());
		}

		public override IView _getParentView()
		{
			return ___parentView;
		}

		public ICartesianGroupView _getCartesianGroupView()
		{
			return _overlayGroupView._getCartesianGroupView();
		}

		public override IOverlayView _getOverlayView()
		{
			return _ownerView;
		}
	}
}
