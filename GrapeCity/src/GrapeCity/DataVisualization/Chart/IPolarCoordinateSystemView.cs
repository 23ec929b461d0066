/*
 * Polar coordinate system view with a radius and center. It turns polar values into points and
 * normalizes or adjusts angles given in radians.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolarCoordinateSystemView : ICoordinateSystemView
	{
		double _getRadius();
		IPoint _getCenter();
		IPoint _toPoint(IPolarCoordinateValue polarCoordinateValue);
		double _normalizeRadian(double value);
		IPolarCoordinateValue _adjustPolarCoordinateRadian(IPolarCoordinateValue polarCoordinateValue);
	}
}
