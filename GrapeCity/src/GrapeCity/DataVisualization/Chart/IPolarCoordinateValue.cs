/*
 * Mutable polar coordinate made of a radius and an angle in radians, which can be cloned and
 * compared for equality with other values of its type.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPolarCoordinateValue : ICloneable<IPolarCoordinateValue>, IEquatable<IPolarCoordinateValue>
	{
		double _radius { get; set; }
		double _radian { get; set; }
	}

}
