/*
 * Holds the fixed settings for one HTTP data request; HttpStreamLoader reads ProxyUri, Method,
 * Headers and Data from it.
 */
using System;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal class JsonDataSource2
	{
		public Uri ProxyUri { get; }

		public string Headers { get; }

		public string Method { get; }

		public string ResourceUrl { get; }

		public string Data { get; }

		public JsonDataSource2(string resourceUrl, string proxyUrl, string method = null, string headers = null, string data = null)
		{
			this.ResourceUrl = resourceUrl;
			this.Method = method;
			this.Headers = headers;
			this.Data = data;
			// ProxyUri stays null when proxyUrl is null or empty; otherwise relative or absolute
			// text is accepted.
			if (!string.IsNullOrEmpty(proxyUrl))
			{
				this.ProxyUri = new Uri(proxyUrl, UriKind.RelativeOrAbsolute);
			}
		}

		public JsonDataSource2(string proxyUrl)
			: this(null, proxyUrl, null, null, null)
		{
		}
	}
}
