/*
 * View that returns an associated cartesian group view.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICartesianOverlayGroupView : IView
	{
		ICartesianGroupView _getCartesianGroupView();
	}
}
