/*
 * Color that reports its ColorType and can be compared for equality with other IColor values.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IColor : IEquatable<IColor>
	{
		ColorType type { get; }
	}
}
