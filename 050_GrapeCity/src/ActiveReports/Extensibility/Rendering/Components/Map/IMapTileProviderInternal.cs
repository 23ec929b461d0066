namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map
{
	/// <summary>
	/// Provider that returns a tile directly.
	/// </summary>
	public interface IMapTileProviderInternal
	{
		IMapTile GetTile(MapTileKey key);
		string Copyright { get; }
	}
}
