/*
 * Cartesian overlay view that supplies an IStyle through _getBarLineStyle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarLineCartesianOverlayView : ICartesianOverlayView
	{
		IStyle _getBarLineStyle();
	}
}
