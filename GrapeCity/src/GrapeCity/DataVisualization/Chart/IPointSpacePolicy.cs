/*
 * Policy for the gap left between neighbouring points in tree map and donut layouts. _getSpace
 * returns the gap size. The other methods build tree map rectangles and donut segment and ring
 * paths with the gap applied, compute donut shape info on either side of applying it, and place a
 * point on a donut shape that has the gap.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointSpacePolicy
	{
		double _getSpace();
		/// <summary>
		/// The parent rectangle is passed along with the point's own rectangle, so the result can
		/// depend on the enclosing node.
		/// </summary>
		IRectangle _calcTreeMapPointLayoutRectangleWithSpace(IRectangle rect, IRectangle parentRect);
		/// <summary>
		/// Angles are given as a start plus a sweep, not as a start and an end, the same as in the
		/// other donut methods here.
		/// </summary>
		IPath _buildDonutSegmentWithSpace(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle, IBorderRadiusOption borderRadius);
		IPath _buildDonutSegmentRingWithSpace(double cx, double cy, double insideRadius, double insideInnerRadius, double outsideRadius, double outsideInnerRadius, double startAngle, double sweepAngle, IBorderRadiusOption borderRadius);
		IDonutShape _calculateDonutShapeInfoBeforeSpace(double shapeCenterX, double shapeCenterY, double shapeRadius, double shapeInnerRadius, double shapeStartAngle, double shapeSweepAngle);
		IDonutShape _calculateDonutShapeInfoAfterSpace(double viewCenterX, double viewCenterY, double viewRadius, double viewInnerRadius, double viewStartAngle, double viewSweepAngle);
		/// <summary>
		/// Takes the point's polar position as an angle and a radius, together with the full donut
		/// geometry, and returns an IPoint with x and y coordinates.
		/// </summary>
		IPoint _getPointCoordOnDonutShapeWithSpace(double pointAngle, double pointRadius, double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle);
	}
}
