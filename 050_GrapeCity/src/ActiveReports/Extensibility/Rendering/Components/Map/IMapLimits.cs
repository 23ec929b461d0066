/*
 * Coordinate limits of a map as minimum and maximum X and Y.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapLimits
	{
		double MaximumY { get; }
		double MinimumY { get; }
		double MaximumX { get; }
		double MinimumX { get; }
	}
}
