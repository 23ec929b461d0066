/*
 * Base map layer: name, zoom range, transparency and a visibility mode that can depend on zoom.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapLayer
	{
		string Name { get; }
		double MinZoom { get; }
		double MaxZoom { get; }
		double Transparency { get; }
		MapVisibilityMode VisibilityMode { get; }
	}
}
