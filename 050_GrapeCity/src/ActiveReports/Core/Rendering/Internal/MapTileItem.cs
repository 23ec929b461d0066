/*
 * Holds one map tile as a key paired with its image, both set once in the constructor and exposed
 * read-only through IMapTile.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class MapTileItem : IMapTile
    {
        private MapTileKey _id;
        private ImageInfo _image;

        public MapTileItem(MapTileKey id, ImageInfo imageStream)
        {
            Id = id;
            Image = imageStream;
        }

        public MapTileKey Id
        {
            get => _id;
            private set => _id = value;
        }

        public ImageInfo Image
        {
            get => _image;
            private set => _image = value;
        }
    }
}
