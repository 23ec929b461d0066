/*
 * Extends IQueryInterface with CloneRectangle, which returns an IRectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBoxBounded : IQueryInterface
	{
		IRectangle CloneRectangle();
	}
}
