/*
 * Whether a map image is fitted automatically or left as is; AutoFit is the default.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public enum MapImageResizeMode
	{
		AutoFit,
		None
	}
}
