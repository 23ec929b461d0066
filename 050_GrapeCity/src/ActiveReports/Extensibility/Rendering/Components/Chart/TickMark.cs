/*
 * Where axis tick marks are drawn relative to the axis; None is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart
{
	public enum TickMark
	{
		None,
		Inside,
		Outside,
		Cross
	}
}
