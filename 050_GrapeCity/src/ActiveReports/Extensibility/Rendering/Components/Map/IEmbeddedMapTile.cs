/*
 * Map tile image embedded in the report, identified by name.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IEmbeddedMapTile
	{
		string Name { get; }
		ImageInfo Image { get; }
	}
}
