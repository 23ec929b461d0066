/*
 * Which values a color scale labels: automatic, middle or border values.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapLabelBehavior
	{
		Auto,
		ShowMiddleValue,
		ShowBorderValue,
	}
}
