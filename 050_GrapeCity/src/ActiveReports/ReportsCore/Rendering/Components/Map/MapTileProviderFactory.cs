using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map
{
	public class MapTileProviderFactory : IMapTileProviderFactory
	{
		private readonly ITileProvidersManager _tileProvidersManager;
		private readonly IMapTileProviderFactory _factory;

		public MapTileProviderFactory(ITileProvidersManager tileProvidersManager, IMapTileProviderFactory factory = null)
		{
			_tileProvidersManager = tileProvidersManager;
			_factory = factory;
		}

		public IMapTileProviderInternal CreateProvider(IMapTileLayer layer)
		{
			var tileProvider = _tileProvidersManager.CreateTileProvider(
				layer.Provider,
				layer.UseSecureConnection,
				layer.TileStyle,
				layer.TileLanguage);

			IMapTileProviderInternal internalTileProvider;

			// The service provider is created even when the inner factory supplies the first
			// source, because the adapter still wraps it.
			if (_factory != null)
			{
				internalTileProvider = _factory.CreateProvider(layer);
			}
			else
			{
				IMapTileProviderInternal embeddedTileProvider = new EmbeddedTileProvider(layer, tileProvider.Copyright);
				internalTileProvider = embeddedTileProvider;
			}

			return new CompositeTileProvider(
				new List<IMapTileProviderInternal>
				{
					internalTileProvider,
					new TileProviderAdapter(tileProvider)
				},
				internalTileProvider.Copyright
			);
		}

		private class TileProviderAdapter : IMapTileProviderInternal
		{
			private readonly IMapTileProvider _provider;

			public TileProviderAdapter(IMapTileProvider provider)
			{
				_provider = provider;
				Copyright = provider.Copyright;
			}

			/// <summary>
			/// int.Parse throws on a non-numeric setting; missing or empty means 5000 ms.
			/// </summary>
			public int Timeout => !string.IsNullOrEmpty(Settings["Timeout"])
				? int.Parse(Settings["Timeout"])
				: DefaultTimeout;

			public System.Collections.Specialized.NameValueCollection Settings => _provider.Settings;

			/// <summary>
			/// Turns the callback-based GetTile into a blocking call that waits for either callback
			/// to set the event, or for Timeout to run out.
			/// </summary>
			public IMapTile GetTile(MapTileKey key)
			{
				var finishedSignal = new System.Threading.AutoResetEvent(false);
				IMapTile tile = null;
				Exception exception = null;
				_provider.GetTile(key, t =>
				{
					tile = t;
					finishedSignal.Set();
				}, e =>
				{
					exception = e;
					finishedSignal.Set();
				});

				if (!finishedSignal.WaitOne(Timeout))
				{
					throw new TileProviderException(GrapeCity.ActiveReports.Rendering.Properties.Resources.TileProviderTimeoutException);
				}

				if (exception != null)
				{
					// WebExceptions are translated: with no response the exception message is
					// used, a 407 gets the proxy-authentication message, and any other response
					// has its body read as the message.
					if (exception is System.Net.WebException webException)
					{
						if (webException.Response == null)
							throw new TileProviderException(webException.Message);
						if (webException.Response is System.Net.HttpWebResponse response && response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
							throw new TileProviderException(GrapeCity.ActiveReports.Rendering.Properties.Resources.MapTileProviderProxyRequiresAuthenticationError);
						throw new TileProviderException(StreamExtension.ReadToEnd(webException.Response.GetResponseStream()));
					}

					// Other exceptions, including TileProviderAuthException, are thrown again
					// unchanged.
					throw exception;
				}

				return tile;
			}

			public string Copyright { get; }

			private const int DefaultTimeout = 5000;
		}
	}
}
