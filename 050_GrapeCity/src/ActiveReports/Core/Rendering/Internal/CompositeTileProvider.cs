using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CompositeTileProvider : IMapTileProviderInternal
    {
        private readonly IList<IMapTileProviderInternal> providers;
        private NameValueCollection settings;
        private readonly string tileProviderCopyright;
        public CompositeTileProvider(IList<IMapTileProviderInternal> providers, string tileProviderCopyright)
        {
            this.providers = providers;
            this.tileProviderCopyright = tileProviderCopyright;
        }
        public void AddHandler(IMapTileProviderInternal handler)
        {
            providers.Add(handler);
        }

        #region IMapTileProviderInternal Members

        public NameValueCollection Settings
        {
            get { return this.settings; }
            private set
            {
                this.settings = value;
            }
        }

        public IMapTile GetTile(MapTileKey tileKey)
        {
            // Select is lazy, so providers after the first hit are never queried. For example,
            // with [A, B, C] where A returns null and B returns a tile, C is not called.
            return this.providers.Select(x => x.GetTile(tileKey)).FirstOrDefault(x => x != null);
        }

        public string Copyright => tileProviderCopyright;

        #endregion
    }
}
