/*
 * Pairs a map tile's key with its resolved image. Both are set only in the constructor and never
 * change afterward.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
	using GrapeCity.ActiveReports.Extensibility.Rendering;

	sealed class ResolvedMapTile : IMapTile
	{
		public ResolvedMapTile(MapTileKey key, ImageInfo image)
		{
			Id = key;
			Image = image;
		}

		public MapTileKey Id { get; private set; }

		public ImageInfo Image { get; private set; }
	}

}
