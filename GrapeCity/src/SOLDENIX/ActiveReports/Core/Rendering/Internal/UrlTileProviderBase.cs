using System;
using System.Collections.Specialized;
using System.Net;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// A tile provider whose tiles are plain images at a URL made from the tile key and the settings that
	/// TileProvidersManager fills (UseSecureConnection, Style, Language, and ApiKey or Timeout from the configuration).
	/// </summary>
	internal abstract class UrlTileProviderBase : CopyrightTileProviderBase, IMapTileProvider
	{
		public NameValueCollection Settings { get; } = new NameValueCollection();

		protected string Scheme => string.IsNullOrEmpty(Settings["UseSecureConnection"]) || !Convert.ToBoolean(Settings["UseSecureConnection"]) ? "http" : "https";

		protected MapTileStyle TileStyle => string.IsNullOrEmpty(Settings["Style"]) ? MapTileStyle.Road : (MapTileStyle)Enum.Parse(typeof(MapTileStyle), Settings["Style"]);

		protected abstract string GetTileUrl(MapTileKey key);

		public void GetTile(MapTileKey key, Action<IMapTile> success, Action<Exception> error)
		{
			int timeout;
			if (!int.TryParse(Settings["Timeout"], out timeout))
				timeout = 5000;
			WebDownloader.DownloadDataAsync(GetTileUrl(key), timeout, (stream, contentType) => success(new ResolvedMapTile(key, new ImageInfo(stream, contentType))), exception =>
			{
				var webException = exception as WebException;
				error(webException != null && webException.Status == WebExceptionStatus.ProtocolError ? new TileServiceException() : exception);
			}, GetType().Name);
		}
	}
}
