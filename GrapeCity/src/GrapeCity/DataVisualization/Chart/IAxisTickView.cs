/*
 * View exposing its tick as a double and a _RotatedLine through _rotateLine.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisTickView : IView, IQueryInterface
	{
		double Tick { get; }
		_RotatedLine _rotateLine { get; }
	}
}
