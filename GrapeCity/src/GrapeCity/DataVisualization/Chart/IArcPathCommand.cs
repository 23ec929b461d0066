/*
 * Arc path command with read-only x and y radii and a rotation.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IArcPathCommand : IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
	{
		double rx { get; }
		double ry { get; }
		double rotation { get; }
	}
}
