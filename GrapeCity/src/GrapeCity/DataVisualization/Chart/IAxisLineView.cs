/*
 * Axis line view with settable start and end points, a settable width and a rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisLineView : IView, IQueryInterface
	{
		IRectangle _rectangle();
		IPoint _startPoint { get; set; }
		IPoint _endPoint { get; set; }
		double _getWidth();
		void _setWidth(double value);
	}
}
