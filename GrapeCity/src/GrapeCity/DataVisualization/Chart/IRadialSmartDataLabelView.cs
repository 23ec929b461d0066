/*
 * Data label view for radial charts that reports an optional angle and offset, accepts a position,
 * and can shift itself vertically with _offsety, which returns a boolean.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialSmartDataLabelView : IDataLabelView
	{
		double? _getAngle();
		void _setPosition(double value);
		IRectangle _rectangle();
		double? _getOffset();
		void _setOffset(double? value);
		bool _offsety(double y, bool keepradius);
	}
}
