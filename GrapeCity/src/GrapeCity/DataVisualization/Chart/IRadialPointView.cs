/*
 * Point view placed on a radial layout by its center, radius, inner radius, start angle and sweep.
 * Every setter except the one for the center takes a nullable value, while every getter returns a
 * plain double.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialPointView : IPointView
	{
		IPoint _getCenter();
		void _setCenter(IPoint value);
		double _getRadius();
		void _setRadius(double? value);
		double _getInnerRadius();
		void _setInnerRadius(double? innerRadius);
		double _getStartAngle();
		void _setStartAngle(double? value);
		double _getSweep();
		void _setSweep(double? value);
	}
}
