/*
 * Path command for a quadratic curve, given by one control point and an end point; the start point
 * is not among its members.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IQuadraticCurveToPathCommand : IPathCommand,ICloneable<IPathCommand>,IEquatable<IPathCommand>
	{
		double ControlPointX { get; }
		double ControlPointY { get; }
		double EndPointX { get; }
		double EndPointY { get; }
	}
}
