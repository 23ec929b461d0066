/*
 * Overlay view that returns its cartesian plot view and the list of its overlay group views.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianOverlayView : IOverlayView, IView
	{
		ICartesianPlotView _getCartesianPlotView();
		List<ICartesianOverlayGroupView> _getGroupViews();
	}
}
