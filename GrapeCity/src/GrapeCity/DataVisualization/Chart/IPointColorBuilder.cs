/*
 * Computes the color of one point view; IPointStyleBuilder exposes one through _pointColorBuilder.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointColorBuilder
	{
		IColor _buildColor(IPointView pointView);
	}
}
