/*
 * Read-only arc geometry: center point, x and y radii plus a single radius, width, stroke width,
 * and start and sweep angles.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IArcShape : IShape, IQueryInterface, IEquatable<IShape>, ICloneable<IShape>
	{
		IPoint center { get; }
		double xRadius { get; }
		double yRadius { get; }
		double radius { get; }
		double width { get; }
		double strokeWidth { get; }
		double startAngle { get; }
		double sweepAngle { get; }
	}
}
