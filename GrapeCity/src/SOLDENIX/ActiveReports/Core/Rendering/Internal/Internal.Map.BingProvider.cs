/*
 * Fetches map tile images from a REST imagery service in two steps. A metadata request, built from
 * the scheme, key and style settings, returns an image URL template and a list of subdomains. A
 * second, asynchronous request then downloads the image for the tile's quadkey. Every setting is
 * read from Settings on each GetTile call, so changes between calls take effect. HTTP error
 * statuses become TileServiceException; other network failures surface as a generic WebException
 * or as the original exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Properties;
using System.Collections.Specialized;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Extensibility.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BingTileProvider : CopyrightTileProviderBase, IMapTileProvider
    {
        /// <summary>
        /// Composite format where {0} is the scheme, {1} the imagery set name and {2} the key;
        /// GetTile fills {0} and {2} first and writes a literal "{0}" into {1} for a second Format
        /// call.
        /// </summary>
        private const string ServiceUrlFormat = "{0}://dev.virtualearth.net/REST/v1/Imagery/Metadata/{1}?output=xml&key={2}";
        /// <summary>
        /// XML namespace of every element name the parser looks up, so elements in any other
        /// namespace are not matched.
        /// </summary>
        private const string BingXmlSchema = "http://schemas.microsoft.com/search/local/ws/rest/v1";

        private NameValueCollection settings;

        private string ApiKey
        {
            get
            {
                return (Settings["ApiKey"]);
            }
        }

        private int Timeout
        {
            get
            {
                int num;
                // Falls back to 5000 ms when the setting is missing or not an integer; the value
                // governs both the metadata download and the tile download.
                if (!int.TryParse(Settings["Timeout"], out num))
                {
                    return 5000;
                }
                return num;
            }
        }

        private string Language
        {
            get
            {
                return (Settings["Language"]);
            }
        }

        private bool UseSecureConnection
        {
            get
            {
                // Missing or empty means plain http; otherwise Convert.ToBoolean needs text such
                // as "true" or "false" and throws on anything else.
                if (string.IsNullOrEmpty(Settings["UseSecureConnection"]))
                {
                    return false;
                }
                return Convert.ToBoolean(Settings["UseSecureConnection"]);
            }
        }

        private BingTileStyle TileStyle
        {
            get
            {
                string str = Settings["Style"];
                if (string.IsNullOrEmpty(str))
                {
                    return BingTileStyle.Road;
                }
                // Enum.Parse is case-sensitive here and throws for names that are not MapTileStyle
                // members; Aerial maps to Aerial, Hybrid to AerialWithLabels, and every other
                // member to Road.
                MapTileStyle mapTileStyle = (MapTileStyle)Enum.Parse(typeof(MapTileStyle), str);
                if (mapTileStyle == MapTileStyle.Aerial)
                {
                    return BingTileStyle.Aerial;
                }
                if (mapTileStyle != MapTileStyle.Hybrid)
                {
                    return BingTileStyle.Road;
                }
                return BingTileStyle.AerialWithLabels;
            }
        }

        public BingTileProvider()
        {
            Settings = new NameValueCollection();
        }

        /// <summary>
        /// Downloads synchronously and hands the bytes to parse. A WebException with ProtocolError
        /// status, meaning the server answered with an error status, becomes TileServiceException;
        /// any other WebException, such as a timeout or a failed connection, yields default(T0),
        /// which is null for the response type used here.
        /// </summary>
        private static T0 DownloadAndParse<T0>(Uri uri, Func<byte[], T0> parse, int timeout)
        {
            TimeoutWebClient webClient = new TimeoutWebClient(timeout);
            byte[] numArray;
            try
            {
                numArray = webClient.DownloadData(uri);
            }
            catch (WebException webException)
            {
                if (webException.Status != WebExceptionStatus.ProtocolError)
                {
                    return default(T0);
                }
                throw new TileServiceException();
            }
            return parse(numArray);
        }

        private static string GetImagerySetName(BingTileStyle style)
        {
            switch (style)
            {
                case BingTileStyle.Aerial:
                    {
                        return "Aerial";
                    }
                case BingTileStyle.AerialWithLabels:
                    {
                        return "AerialWithLabels";
                    }
                default:
                    {
                        return "Road";
                    }
            }
        }

        /// <summary>
        /// Returns null when the root is not Response in the expected namespace, or when loading or
        /// reading throws, because the catch swallows every exception. A missing ResourceSets or
        /// Resources element leaves that list null rather than empty, and only ImageryMetadata
        /// children become resources.
        /// </summary>
        private static MetadataResponse ParseMetadataResponse(byte[] data)
        {
            MetadataResponse result;
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(data))
                {
                    using (XmlReader xmlReader = XmlReader.Create(memoryStream))
                    {
                        XDocument xDocument = XDocument.Load(xmlReader);
                        if (xDocument.Root == null || xDocument.Root.Name != GetXName("Response"))
                        {
                            result = null;
                        }
                        else
                        {
                            MetadataResponse response = new MetadataResponse();
                            XElement xElement = xDocument.Root.Elements(GetXName("ResourceSets")).FirstOrDefault();
                            if (xElement != null)
                            {
                                response.ResourceSets = new List<ResourceSet>();
                                foreach (XElement element in xElement.Elements(GetXName("ResourceSet")))
                                {
                                    ResourceSet resourceSet = new ResourceSet();
                                    response.ResourceSets.Add(resourceSet);
                                    XElement element1 = element.Elements(GetXName("Resources")).FirstOrDefault();
                                    if (element1 != null)
                                    {
                                        resourceSet.Resources = new List<Resource>();
                                        foreach (XElement xElement1 in element1.Elements(GetXName("ImageryMetadata")))
                                        {
                                            // A missing element leaves its property null; the
                                            // subdomains are the text values of all child
                                            // elements, in document order.
                                            XElement xElement2 = xElement1.Element(GetXName("ImageUrl"));
                                            XElement xElement3 = xElement1.Element(GetXName("ImageUrlSubdomains"));
                                            resourceSet.Resources.Add(new ImageryMetadata()
                                            {
                                                ImageUrl = (xElement2 != null ? xElement2.Value : null),
                                                ImageUrlSubdomains =
                                                                (xElement3 != null ? xElement3.Elements().Select(x => x.Value).ToList() : null)
                                            });
                                        }
                                    }
                                }
                            }
                            result = response;
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
            return result;
        }

        private static XName GetXName(string name)
        {
            return XName.Get(name, BingXmlSchema);
        }

        public NameValueCollection Settings
        {
            get
            {
                return settings;
            }
            private set
            {
                settings = value;
            }
        }

        public void GetTile(MapTileKey tileKey, Action<IMapTile> success, Action<Exception> error)
        {
            // Language selects the culture written into the tile URL; an unknown name throws
            // ArgumentException and the current culture is kept.
            System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            if (!string.IsNullOrEmpty(Language))
            {
                try
                {
                    currentCulture = System.Globalization.CultureInfo.GetCultureInfo(Language);
                }
                catch (ArgumentException)
                {
                }
            }
            // Example: with UseSecureConnection true and Style Hybrid, the inner Format yields the
            // https URL with the key filled in and "{0}" in the path, and the outer Format puts
            // AerialWithLabels there.
            TileUrlBuilder urlBuilder = new TileUrlBuilder(string.Format(string.Format(ServiceUrlFormat, (UseSecureConnection ? "https" : "http"), "{0}", ApiKey), GetImagerySetName(TileStyle)), Timeout);
            // A new builder is created on each call, so the metadata request runs for every tile.
            // A protocol error during it throws TileServiceException out of GetTile instead of
            // reaching error.
            string tileUrlFormat = urlBuilder.GetTileUrlFormat(currentCulture);
            if (tileUrlFormat == null)
            {
                error.Invoke(new WebException("Imagery metadata is not available."));
                return;
            }
            // The template's "{0}" receives the tile's quadkey. On failure, protocol errors are
            // reported as TileServiceException and every other exception is passed to error
            // unchanged.
            WebDownloader.DownloadDataAsync(string.Format(tileUrlFormat, tileKey.ToQuadKey()), Timeout, (stream, contentType) => success.Invoke(new ResolvedMapTile(tileKey, new ImageInfo(stream, contentType))), exception =>
       {
           var webException = exception as WebException;
           if (webException != null && webException.Status == WebExceptionStatus.ProtocolError)
           {
               error.Invoke(new TileServiceException());
           }
           else
           {
               error.Invoke(exception);
           }
       }, null);
        }

        /// <summary>
        /// Metadata fetched once is kept in the instance, so repeated GetTileUrlFormat calls on the
        /// same builder download it only once.
        /// </summary>
        private class TileUrlBuilder
        {
            private readonly string serviceUrl;
            private string tileUrlFormat;
            private readonly int timeout;
            private ImageryMetadata imageryMetadata;
            public TileUrlBuilder(string serviceUrl, int timeout)
            {
                if (string.IsNullOrEmpty(serviceUrl))
                {
                    throw new ArgumentNullException("serviceUrl");
                }
                this.serviceUrl = serviceUrl;
                this.timeout = timeout;
            }

            public string GetTileUrlFormat(System.Globalization.CultureInfo culture)
            {
                ImageryMetadata metadata = GetImageryMetadata();
                if (metadata == null)
                {
                    return null;
                }
                // Picks a random subdomain on each call; with two subdomains, Next(0, 2) returns 0
                // or 1. The result keeps only "{0}" as a placeholder, which is later filled with
                // the quadkey.
                int num = (new Random()).Next(0, metadata.ImageUrlSubdomains.Count());
                tileUrlFormat = metadata.ImageUrl.Replace("{subdomain}", metadata.ImageUrlSubdomains.ElementAt(num)).Replace("{culture}", culture.Name).Replace("{quadkey}", "{0}");
                return tileUrlFormat;
            }

            /// <summary>
            /// Takes the first resource of the first resource set. A null result is not cached, so
            /// a later call retries the download.
            /// </summary>
            private ImageryMetadata GetImageryMetadata()
            {
                if (imageryMetadata == null)
                {
                    MetadataResponse response = BingTileProvider.DownloadAndParse(new Uri(serviceUrl), BingTileProvider.ParseMetadataResponse, timeout);
                    if (response != null && (response.ResourceSets != null && response.ResourceSets.Any()))
                    {
                        ResourceSet resourceSet = response.ResourceSets.First();
                        if (resourceSet != null && (resourceSet.Resources != null && resourceSet.Resources.Any()))
                        {
                            imageryMetadata = resourceSet.Resources.First() as ImageryMetadata;
                        }
                    }
                }
                return imageryMetadata;
            }
        }

        /// <summary>
        /// Sets WebRequest.Timeout on each request the client creates; that timeout governs
        /// synchronous calls such as DownloadData.
        /// </summary>
        private class TimeoutWebClient : WebClient
        {
            private readonly int timeoutMilliseconds;
            public TimeoutWebClient(int timeout)
            {
                // The timeout is taken and stored as milliseconds.
                timeoutMilliseconds = timeout;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest webRequest = base.GetWebRequest(address);
                if (webRequest != null)
                {
                    webRequest.Timeout = timeoutMilliseconds;
                }
                return webRequest;
            }
        }

        private class ImageryMetadata : BingTileProvider.Resource
        {
            private string imageUrl;
            private IList<string> imageUrlSubdomains;
            public string ImageUrl
            {
                get
                {
                    return imageUrl;
                }
                set
                {
                    imageUrl = value;
                }
            }

            public IList<string> ImageUrlSubdomains
            {
                get
                {
                    return imageUrlSubdomains;
                }
                set
                {
                    imageUrlSubdomains = value;
                }
            }
        }

        /// <summary>
        /// Empty base type, so ResourceSet can hold resources of any kind; ImageryMetadata is the
        /// only subtype the parser creates.
        /// </summary>
        private class Resource
        {
        }

        private class ResourceSet
        {
            private IList<BingTileProvider.Resource> resources;
            public IList<BingTileProvider.Resource> Resources
            {
                get
                {
                    return resources;
                }
                set
                {
                    resources = value;
                }
            }
        }

        private class MetadataResponse
        {
            private IList<BingTileProvider.ResourceSet> resourceSets;
            public IList<BingTileProvider.ResourceSet> ResourceSets
            {
                get
                {
                    return resourceSets;
                }
                set
                {
                    resourceSets = value;
                }
            }
        }

        internal enum BingTileStyle
        {
            Road,
            Aerial,
            AerialWithLabels
        }
    }
}
