/*
 * Bar line overlay whose only setting of its own is a line style.
 */
namespace GrapeCity.DataVisualization.Options
{
	public interface IBarLineOverlayOption : IOverlayOption
	{
		ILineStyleOption style { get; set; }
	}
}
