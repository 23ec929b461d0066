/*
 * Common base of the polygon and rectangle regions, tagged by a RegionType and comparable for
 * equality with other regions.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRegion : IEquatable<IRegion>
	{
		RegionType type { get; }
	}
}
