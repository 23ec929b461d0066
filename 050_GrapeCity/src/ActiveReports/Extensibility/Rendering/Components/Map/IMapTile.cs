/*
 * Tile image paired with the key that identifies it.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	public interface IMapTile
	{
		MapTileKey Id { get; }
		ImageInfo Image { get; }
	}
}
