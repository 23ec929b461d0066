using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;

// ReSharper disable once CheckNamespace

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class TileProviderBase
	{
		private string GetCopyright()
		{
			// Because GetType() returns the runtime type, each subclass gets its own key, such as
			// "BingTileProvider_TileProviderCopyright" for this provider.
			var resourceKey = $"{GetType().Name}_TileProviderCopyright";
			var resourceValue = GrapeCity.ActiveReports.Rendering.Properties.Resources.ResourceManager.GetString(resourceKey);
			if (!string.IsNullOrEmpty(resourceValue) && resourceValue != resourceKey)
			{
				return string.Format(resourceValue, DateTime.Now.Year);
			}

			return string.Empty;
		}

		/// <summary>
		/// Recomputed on every read, so the year follows the clock.
		/// </summary>
		public virtual string Copyright => GetCopyright();
	}
	
	/// <summary>
	/// Map tile provider for Bing.
	/// </summary>
	internal class BingTileProvider : TileProviderBase, IMapTileProvider
	{
		#region Constants

		/// <summary>
		/// {0} is the scheme, {1} the imagery style and {2} the API key.
		/// </summary>
		private const string ServiceUrlFormat = "{0}://dev.virtualearth.net/REST/v1/Imagery/Metadata/{1}?output=xml&key={2}";
		/// <summary>
		/// Namespace of every element in the metadata XML; lookups go through GetXName, since
		/// unqualified names would match nothing.
		/// </summary>
		private const string BingXmlSchema = "http://schemas.microsoft.com/search/local/ws/rest/v1";
		/// <summary>
		/// Milliseconds; used when the Timeout setting is missing or not an integer.
		/// </summary>
		private const int DefaultTimeout = 5000;

		#endregion

		#region Nested types

		/// <summary>
		/// Bing tile styles.
		/// </summary>
		internal enum BingTileStyle
		{
			/// <summary>
			/// Road tiles style.
			/// </summary>
			Road,

			/// <summary>
			/// Aerial tiles style.
			/// </summary>
			Aerial,

			/// <summary>
			/// Aerial with labels tiles style.
			/// </summary>
			AerialWithLabels
		}

		private class MetadataResponse
		{
			public IList<ResourceSet> ResourceSets { get; set; }
		}

		private class ResourceSet
		{
			public IList<ResourceBase> Resources { get; set; }
		}

		private class ResourceBase
		{
		}

		/// <summary>
		/// ImageUrl is a template with {subdomain}, {culture} and {quadkey} tokens that
		/// GetTileUrlFormat replaces.
		/// </summary>
		private class ImageryMetadata : ResourceBase
		{
			public string ImageUrl { get; set; }
			public IList<string> ImageUrlSubdomains { get; set; }
		}

		private class TimeoutWebClient : WebClient
		{
			private readonly int _timeout;
			public TimeoutWebClient(int timeout)
			{
				// The timeout is taken and stored as milliseconds.
				_timeout = timeout;
			}

			/// <summary>
			/// Applies the stored timeout to each request the client creates, since WebClient
			/// exposes no timeout of its own.
			/// </summary>
			protected override WebRequest GetWebRequest(Uri address)
			{
				var webRequest = base.GetWebRequest(address);
				if (webRequest != null)
				{
					webRequest.Timeout = _timeout;
				}

				return webRequest;
			}
		}

		/// <summary>
		/// Downloads the imagery metadata lazily and caches it per instance, then turns it into a
		/// tile URL format with one {0} slot for the quadkey.
		/// </summary>
		private class TileUrlBuilder
		{
			private readonly string _serviceUrl;
			private string _tileUrl;
			private readonly int _timeout;
			private ImageryMetadata _imageryMetadata;

			public TileUrlBuilder(string serviceUrl, int timeout)
			{
				// Null and empty are both rejected with ArgumentNullException.
				if (string.IsNullOrEmpty(serviceUrl))
				{
					throw new ArgumentNullException(nameof(serviceUrl));
				}

				_serviceUrl = serviceUrl;
				_timeout = timeout;
			}

			public string GetTileUrlFormat(CultureInfo culture)
			{
				var imageryMetadata = ImageryMetadata;

				if (imageryMetadata == null)
				{
					return null;
				}

				// Picks a subdomain at random; Next's upper bound is exclusive, so with four
				// subdomains the index is 0 to 3.
				var index = new Random().Next(0, imageryMetadata.ImageUrlSubdomains.Count());
				// Example: "/{subdomain}/tiles/{quadkey}?mkt={culture}" with subdomain "a" and
				// culture "en-US" becomes "/a/tiles/{0}?mkt=en-US".
				_tileUrl = imageryMetadata.ImageUrl
					.Replace("{subdomain}", imageryMetadata.ImageUrlSubdomains.ElementAt(index))
					.Replace("{culture}", culture.Name)
					.Replace("{quadkey}", "{0}");

				return _tileUrl;
			}

			/// <summary>
			/// Null after a failed download, a wrong root element, or a first set without
			/// ImageryMetadata; null is not cached, so the next read downloads again.
			/// </summary>
			private ImageryMetadata ImageryMetadata
			{
				get
				{
					if (_imageryMetadata == null)
					{
						var restResponse = DownloadData(new Uri(_serviceUrl), LoadResponse, _timeout);

						if (restResponse != null &&
							restResponse.ResourceSets != null &&
							restResponse.ResourceSets.Any())
						{
							var resourceSet = restResponse.ResourceSets.First();

							if (resourceSet != null &&
								resourceSet.Resources != null &&
								resourceSet.Resources.Any())
							{
								// Only the first resource of the first set is used; the as-cast
								// makes any other resource type count as missing.
								_imageryMetadata = resourceSet.Resources.First() as ImageryMetadata;
							}
						}
					}

					return _imageryMetadata;
				}
			}
		}

		#endregion

		public BingTileProvider()
		{
			Settings = new NameValueCollection();
		}

		/// <summary>
		/// Downloads synchronously and hands the bytes to callback. A protocol error, such as a
		/// rejected key, becomes TileProviderAuthException; any other WebException is swallowed and
		/// default(T) is returned.
		/// </summary>
		private static T DownloadData<T>(Uri serviceUrl, Func<byte[], T> callback, int timeout)
		{
			var webClient = new TimeoutWebClient(timeout);
			try
			{
				var data = webClient.DownloadData(serviceUrl);
				return callback(data);
			}
			catch (WebException ex)
			{
				if (ex.Status == WebExceptionStatus.ProtocolError)
				{
					throw new TileProviderAuthException();
				}
			}

			return default;
		}

		private string ApiKey => Settings["ApiKey"];

		private int Timeout => int.TryParse(Settings["Timeout"], out var timeout)
			? timeout
			: DefaultTimeout;

		private string Language => Settings["Language"];

		/// <summary>
		/// Missing or empty means false; any other text goes through Convert.ToBoolean, which
		/// accepts only "True" or "False" in any letter case and throws otherwise.
		/// </summary>
		private bool UseSecureConnection
			=> !string.IsNullOrEmpty(Settings["UseSecureConnection"]) && Convert.ToBoolean(Settings["UseSecureConnection"]);

		/// <summary>
		/// The setting holds a MapTileStyle name: Aerial maps to Aerial, Hybrid to
		/// AerialWithLabels, and any other name to Road. Empty means Road, and Enum.Parse throws on
		/// an unknown name.
		/// </summary>
		private BingTileStyle Style
		{
			get
			{
				var styleSetting = Settings["Style"];
				if (string.IsNullOrEmpty(styleSetting))
					return BingTileStyle.Road;
				var style = (MapTileStyle)Enum.Parse(typeof(MapTileStyle), styleSetting);
				return style switch
				{
					MapTileStyle.Aerial => BingTileStyle.Aerial,
					MapTileStyle.Hybrid => BingTileStyle.AerialWithLabels,
					_ => BingTileStyle.Road
				};
			}
		}


		private static string GetBingTileStyle(BingTileStyle style)
		{
			return style switch
			{
				BingTileStyle.Aerial => "Aerial",
				BingTileStyle.AerialWithLabels => "AerialWithLabels",
				_ => "Road"
			};
		}

		/// <summary>
		/// Maps the XML by hand into MetadataResponse, keeping only ImageryMetadata children of
		/// Resources; any parse failure returns null.
		/// </summary>
		private static MetadataResponse LoadResponse(byte[] data)
		{
			try
			{
				using (var stream = new MemoryStream(data))
				{
					using (var xmlReader = XmlReader.Create(stream))
					{
						var document = XDocument.Load(xmlReader);
						if (document.Root == null || document.Root.Name != GetXName("Response"))
						{
							return null;
						}

						var restResponse = new MetadataResponse();

						var resourceSetsXml = document.Root.Elements(GetXName("ResourceSets")).FirstOrDefault();
						if (resourceSetsXml != null)
						{
							restResponse.ResourceSets = new List<ResourceSet>();
							foreach (var resourceSetXml in resourceSetsXml.Elements(GetXName("ResourceSet")))
							{
								var resourceSet = new ResourceSet();
								// Added before it is filled, so a set without a Resources element
								// is kept with Resources left null.
								restResponse.ResourceSets.Add(resourceSet);

								var resourcesXml = resourceSetXml.Elements(GetXName("Resources")).FirstOrDefault();
								if (resourcesXml != null)
								{
									resourceSet.Resources = new List<ResourceBase>();
									foreach (var resourceXml in resourcesXml.Elements(GetXName("ImageryMetadata")))
									{
										var imageUrlXml = resourceXml.Element(GetXName("ImageUrl"));
										var imageUrlSubdomainsXml = resourceXml.Element(GetXName("ImageUrlSubdomains"));

										var imageryMetadata = new ImageryMetadata
										{
											ImageUrl = imageUrlXml != null ? imageUrlXml.Value : null,
											ImageUrlSubdomains = imageUrlSubdomainsXml != null ? imageUrlSubdomainsXml.Elements().Select(x => x.Value).ToList() : null
										};

										resourceSet.Resources.Add(imageryMetadata);
									}
								}
							}
						}

						return restResponse;
					}
				}
			}
			catch
			{
				return null;
			}
		}

		private static XName GetXName(string name)
		{
			return XName.Get(name, BingXmlSchema);
		}

		#region IMapTileProvider members

		public NameValueCollection Settings { get; private set; }

		/// <summary>
		/// Builds a new TileUrlBuilder on each call, so metadata is downloaded every time. That
		/// step runs synchronously and can throw TileProviderAuthException directly instead of
		/// calling error.
		/// </summary>
		public void GetTile(MapTileKey tileKey, Action<IMapTile> success, Action<Exception> error)
		{
			var culture = CultureInfo.CurrentCulture;
			// An unknown name raises ArgumentException (CultureNotFoundException derives from it),
			// and the current culture stays in use.
			if (!string.IsNullOrEmpty(Language))
			{
				try
				{
					culture = CultureInfo.GetCultureInfo(Language);
				}
				catch (ArgumentException)
				{
					// no action - use default culture
				}
			}
			// Two-stage formatting: the first Format call writes "{0}" back into the style slot,
			// and the second call fills that slot with the style name.
			var serviceUrl = string.Format(ServiceUrlFormat, UseSecureConnection ? "https" : "http", "{0}", ApiKey);
			var tilesProvider = new TileUrlBuilder(string.Format(serviceUrl, GetBingTileStyle(Style)), Timeout);
			var tileUrlFormat = tilesProvider.GetTileUrlFormat(culture);
			if (tileUrlFormat == null)
			{
				error(new InvalidOperationException("Tile metadata could not be loaded."));
				return;
			}
			// Protocol errors from the tile download are reported as TileProviderAuthException;
			// other failures are passed on unchanged.
			WebDownloader.DownloadDataAsync(string.Format(tileUrlFormat, tileKey.ToQuadKey()), Timeout,
				(stream, url) => success(new MapTileItem(tileKey, new ImageInfo(stream, url))), e =>
				{
					if (e is WebException webEx && webEx.Status == WebExceptionStatus.ProtocolError)
					{
						error(new TileProviderAuthException());
					}
					else
					{
						error(e);
					}
				}, null);
		}

		#endregion
	}
}
