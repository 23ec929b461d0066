/*
 * Label placement relative to a map line: above, center or below.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLineLabelPlacement
	{
		Above,
		Center,
		Below
	}
}
