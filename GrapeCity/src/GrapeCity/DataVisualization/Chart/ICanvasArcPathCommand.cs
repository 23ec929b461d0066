/*
 * Arc path command giving a start angle, a sweep angle and a counterclockwise value stored as an
 * int.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface ICanvasArcPathCommand : IArcPathCommand
	{
		double cx { get; }
		double cy { get; }
		double startAngle { get; }
		double sweepAngle { get; }
		int counterclockwise { get; }
	}
}
