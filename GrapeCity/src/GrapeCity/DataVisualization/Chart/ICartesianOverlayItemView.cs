/*
 * Overlay item view that also returns an associated cartesian group view.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianOverlayItemView : IOverlayItemView, IView
	{
		ICartesianGroupView _getCartesianGroupView();
	}
}
