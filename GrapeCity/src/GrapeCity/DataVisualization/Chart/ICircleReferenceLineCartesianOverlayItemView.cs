/*
 * Cartesian reference line overlay item view that also reports a radius as a double.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICircleReferenceLineCartesianOverlayItemView : IReferenceLineCartesianOverlayItemView, ICartesianOverlayItemView
	{
		double _getRadius();
	}
}
