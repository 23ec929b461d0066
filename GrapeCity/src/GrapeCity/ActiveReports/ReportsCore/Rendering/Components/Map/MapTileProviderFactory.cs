using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using ResourceStrings = GrapeCity.ActiveReports.Rendering.Properties.Resources;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map
{
	/// <summary>
	/// Provides mechanism for tiled layers rendering.
	/// </summary>
	/// <remarks>
	/// Is intended for internal use only and should never be used directly.
	/// </remarks>
	public class MapTileProviderFactory : IMapTileProviderFactory
	{
		private readonly ITileProvidersManager _tileProvidersManager;
		private readonly IMapTileProviderFactory _factory;

		/// <summary>
		/// Initializes an instance of <see cref="MapTileProviderFactory" />.
		/// </summary>
		/// <param name="tileProvidersManager">Tile providers manager.</param>
		/// <param name="factory">Tile provider factory.</param>
		public MapTileProviderFactory(ITileProvidersManager tileProvidersManager, IMapTileProviderFactory factory = null)
		{
			_tileProvidersManager = tileProvidersManager;
			_factory = factory;
		}

		/// <inheritdoc />
		public IMapTileProviderInternal CreateProvider(IMapTileLayer layer)
		{
			var provider = _tileProvidersManager.CreateTileProvider(layer.Provider, layer.UseSecureConnection, layer.TileStyle, layer.TileLanguage);
			// The embedded or custom provider is placed first, so online tiles are fetched only
			// when it returns null.
			var selfProvider = _factory != null ? _factory.CreateProvider(layer) : new EmbeddedTileProvider(layer, provider.Copyright);
			return new CompositeTileProvider(new List<IMapTileProviderInternal> { selfProvider, new TileProviderAdapter(provider) }, selfProvider.Copyright);
		}

		/// <summary>
		/// Adapter for regular <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapTileProvider" />.
		/// </summary>
		private class TileProviderAdapter : IMapTileProviderInternal
		{
			private readonly IMapTileProvider _provider;

			private const int DefaultTimeout = 5000;

			public TileProviderAdapter(IMapTileProvider provider)
			{
				_provider = provider;
				Copyright = provider.Copyright;
			}

			/// <summary>
			/// Timeout is in milliseconds; the default is 5 seconds. A non-numeric setting makes
			/// int.Parse throw on every tile request.
			/// </summary>
			public int Timeout => !string.IsNullOrEmpty(Settings["Timeout"]) ?
				int.Parse(Settings["Timeout"]) : DefaultTimeout;

			public NameValueCollection Settings => _provider.Settings;

			/// <summary>
			/// Synchronously gets tile by the provided key.
			/// </summary>
			/// <param name="key">Geometric key of the requested tile.</param>
			/// <returns>
			/// Returns an instance of <see cref="IMapTile" /> that represents the retrieved tile.
			/// Throws an exception if timeout is exceeded or an error has occurred.
			/// </returns>
			public IMapTile GetTile(MapTileKey key)
			{
				// Blocks the calling thread until one of the two callbacks signals or the timeout
				// elapses.
				var finishedSignal = new AutoResetEvent(false);

				IMapTile tile = null;
				Exception exception = null;

				_provider.GetTile(key,
					t =>
					{
						tile = t;
						finishedSignal.Set();
					},
					e =>
					{
						exception = e;
						finishedSignal.Set();
					});

				// On timeout the callbacks may still run later and write to the captured locals;
				// their result is then ignored.
				if (!finishedSignal.WaitOne(Timeout))
				{
					throw new MapTileException(ResourceStrings.TileProviderTimeoutException);
				}

				if (exception != null)
				{
					if (exception is WebException webException)
					{
						// No response means a connection-level failure, so only the message can be
						// reported.
						if (webException.Response == null)
						{
							throw new MapTileException(webException.Message);
						}

						if (webException.Response is HttpWebResponse httpResponse && httpResponse.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
						{
							throw new MapTileException(ResourceStrings.MapTileProviderProxyRequiresAuthenticationError);
						}

						// Otherwise the body of the server response becomes the error message.
						throw new MapTileException(webException.Response.GetResponseStream().ReadToEnd());
					}

					// Rethrowing the captured exception replaces its original stack trace.
					throw exception;
				}

				return tile;
			}

			/// <inheritdoc />
			public string Copyright { get; }
		}
	}
}
