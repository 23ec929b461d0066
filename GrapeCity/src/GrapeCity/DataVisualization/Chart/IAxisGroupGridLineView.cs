/*
 * Grid line view for an axis group, exposing its rotated line.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisGroupGridLineView : IView, IQueryInterface
	{
		_RotatedLine _getRotateLine();
	}
}
