/*
 * Parallel axis view placed radially by a settable center, radius and angle in degrees.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRadialParallelAxisView : IParallelAxisView1
	{
		IPoint _center { get;  set; }
		double _radius { get; set; }
		double _degree { get; set; }

	}
}
