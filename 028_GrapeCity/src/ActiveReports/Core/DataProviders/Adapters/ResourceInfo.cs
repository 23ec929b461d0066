/*
 * Immutable description of a resource to fetch: its location, optional HTTP method, headers,
 * request body and an extra data string, read by ResourceLoader.
 */
using System;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal class ResourceInfo
    {
        private readonly Uri _uri;
        private readonly string _headers;
        private readonly string _method;
        private readonly string _data;
        private readonly string _body;

        public Uri Uri => _uri;

        public string Headers => _headers;

        public string Method => _method;

        public string Data => _data;

        public string Body => _body;

        public ResourceInfo(string data, string uri, string method = null, string headers = null, string body = null)
        {
            _data = data;
            _method = method;
            _headers = headers;
            _body = body;
            // A null or empty uri leaves Uri null, which makes ResourceLoader.GetStream return
            // null instead of opening anything.
            if (!string.IsNullOrEmpty(uri))
            {
                _uri = new Uri(uri, UriKind.RelativeOrAbsolute);
            }
        }

        public ResourceInfo(string path) : this(null, path) { }
    }
}
