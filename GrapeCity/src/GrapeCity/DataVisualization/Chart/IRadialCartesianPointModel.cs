/*
 * Cartesian point model with an optional radial offset that can be read and set.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialCartesianPointModel : ICartesianPointModel
	{
		double? radialOffset { get; set; }
	}
}
