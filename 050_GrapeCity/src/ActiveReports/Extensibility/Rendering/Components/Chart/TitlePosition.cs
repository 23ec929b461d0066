/*
 * Alignment of a chart title: center, near or far; Center is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum TitlePosition
	{
		Center,
		Near,
		Far
	}
}
