/*
 * Radial axis view that holds the geometry of a circular axis: center, inner and outer radius,
 * sweep, axis size and label height. Start angle, origin angle, origin radius and radius offset
 * are read and written through getter and setter pairs, and the two origin values are nullable.
 * Measuring the largest label size and _getAnnoNumber both work from a render and label sizes.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialAxisView : IAxisView, IQueryInterface, IIdentityView
	{
		double _axisLabelHeight { get; set; }
		double _axisSize { get; set; }
		double _cx { get; set; }
		double _cy { get; set; }
		double _innerRadius { get; set; }
		double _radius { get; set; }
		double _sweep { get; set; }

		double _getStartAngleDegree();
		void _setStartAngleDegree(double value);

		double _startAngle();

		double? _getOriginAngle();
		void _setOriginAngle(double? value);

		double? _getOriginRadius();
		void _setOriginRadius(double? value);

		double _getRadiusOffset();
		void _setRadiusOffset(double value);

		double _getAxisLineWidth();

		ISize _measureMaxLabelSize(IRender render);
		double _getAnnoNumber(bool isVert, double axisSize, ISize annoSize);
	}
}
