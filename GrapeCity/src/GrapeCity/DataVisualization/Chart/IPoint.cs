/*
 * Mutable x and y coordinate pair whose implementations provide cloning and equality with other
 * IPoint values.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPoint : ICloneable<IPoint>, IEquatable<IPoint>
	{
		double x { get; set;}
		double y { get; set;}
	}
}
