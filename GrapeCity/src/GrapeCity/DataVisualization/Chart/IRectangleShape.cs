/*
 * Rectangle shape given by its center, size and rotation angle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IRectangleShape : IShape
	{
		IPoint center { get; }
		ISize size { get; }
		double angle { get; }
	}
}
