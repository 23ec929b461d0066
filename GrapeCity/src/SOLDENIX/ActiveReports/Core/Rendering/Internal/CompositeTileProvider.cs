using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Provides tiles from provider collections.
	/// </summary>
	/// <remarks>
	/// Is intended for internal use only and should never be used directly.
	/// </remarks>
	internal class CompositeTileProvider : IMapTileProviderInternal
	{
		private readonly IList<IMapTileProviderInternal> _providers;

		/// <param name="providers">A collection of providers.</param>
		/// <param name="copyright">Copyright text.</param>
		public CompositeTileProvider(IList<IMapTileProviderInternal> providers, string copyright)
		{
			// The list is kept, not copied, so AddHandler also changes the caller's list.
			_providers = providers;
			Copyright = copyright;
		}

		/// <summary>
		/// Adds a provider to collection.
		/// </summary>
		/// <param name="provider">The <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapTileProviderInternal" /> to add.</param>
		public void AddHandler(IMapTileProviderInternal provider)
		{
			_providers.Add(provider);
		}

		/// <inheritdoc />
		public NameValueCollection Settings { get; private set; }

		/// <inheritdoc />
		public IMapTile GetTile(MapTileKey tileKey)
		{
			// Providers are queried in list order and lazily; the first non-null tile stops the
			// search. An exception from a provider propagates, and later providers are not asked.
			return _providers
				.Select(provider => provider.GetTile(tileKey))
				.FirstOrDefault(tile => tile != null);
		}

		/// <inheritdoc />
		public string Copyright { get; }
	}
}
