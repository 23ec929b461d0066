/*
 * Radial bar point view that works from center, radius, inner radius, start angle and sweep angle
 * values to render a bar, test whether a point falls inside it, and compute donut shape info.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarRadialCartesianPointView : IRadialPointView, IBarCartesianPointView
	{
		IPoint _getPointCoordOnDonutShape(double pointAngle, double pointRadius);
		void _renderRadialBar(IRender render, IRenderContext context, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle, IPathCalculateCallback shapePathCalculateCallback);
		/// <summary>
		/// Takes the same geometry and path callback parameters as _renderRadialBar, plus the point
		/// to test, and returns a bool.
		/// </summary>
		bool _checkRadialBarContains(IPoint point, IPoint center, double radius, double innerRadius, double startAngle, double sweepAngle, IPathCalculateCallback shapePathCalculateCallback);
		IDonutShape _calculateDonutShapeInfo(double viewCenterX, double viewCenterY, double viewRadius, double viewInnerRadius, double viewStartAngle, double viewSweepAngle);
	}
}
