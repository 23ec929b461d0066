/*
 * Symbol point with an x, y location that also records the center of the radial layout it belongs
 * to.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialSymbolPoint : ISymbolPoint, IXyLocation
	{
		double _radialCenterX { get; }
		double _radialCenterY { get; }
	}
}
