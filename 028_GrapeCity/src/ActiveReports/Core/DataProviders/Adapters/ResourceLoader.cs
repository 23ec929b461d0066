/*
 * Opens a readable stream for a ResourceInfo, choosing between the local file system and an HTTP
 * request by the text the location starts with. GetStream is the entry point; web locations pass
 * through GetWebStream to GetResponseWebStream, which sends an HttpClient request synchronously
 * and buffers the whole response in memory. A null result means no location was given or the
 * server answered with a non-success status, and request failures are rethrown as DataException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal static class ResourceLoader
    {
        /// <summary>
        /// Used whenever the caller passes a timeout of zero or less.
        /// </summary>
        private const int DefaultTimeoutSeconds = 300;
        private const string DefaultContentType = "application/json";
        /// <summary>
        /// Compared with header names after hyphens are removed and case is ignored, so
        /// "Content-Type" and "content-type" both match.
        /// </summary>
        private const string ContentTypeHeader = "ContentType";
        private const string GetMethod = "GET";

        public static Stream GetStream(ResourceInfo resourceInfo, int timeout = 0)
        {
            if (resourceInfo.Uri != null)
            {
                // Relative URIs open by their original text, absolute file URIs by their local
                // path, and other absolute non-HTTP URIs by their path part.
                if (!IsWebPath(resourceInfo.Uri))
                    // if it is not an HTTP path, try the full path are pass further
                    return File.OpenRead(resourceInfo.Uri.IsAbsoluteUri ? resourceInfo.Uri.IsFile ? resourceInfo.Uri.LocalPath : resourceInfo.Uri.AbsolutePath : resourceInfo.Uri.OriginalString);
                return GetWebStream(resourceInfo, timeout);
            }

            return null;
        }

        private static bool IsWebPath(Uri c) => c.OriginalString.StartsWith(Uri.UriSchemeHttp) || c.OriginalString.StartsWith(Uri.UriSchemeHttps);

        public static Stream GetWebStream(ResourceInfo resourceInfo, int timeout = 0)
        {
            return GetResponseWebStream(resourceInfo.Uri.IsAbsoluteUri ? resourceInfo.Uri.AbsoluteUri : resourceInfo.Uri.OriginalString, resourceInfo.Method, resourceInfo.Headers, resourceInfo.Body, timeout);
        }

        private static Stream GetResponseWebStream(
            string uri, 
            string method = "",
            string headersData = "",
            string data = "",
            int timeout = 0)
        {
            HttpRequestMessage request = null;
            var client = new HttpClient();
            Task<HttpResponseMessage> getResponseAsync = null;
            try
            {
                client.Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultTimeoutSeconds);
                var httpMethod = new HttpMethod(string.IsNullOrEmpty(method) ? GetMethod : method);
                request = new HttpRequestMessage(httpMethod, uri);

                string contentType = DefaultContentType;
                if (!string.IsNullOrEmpty(headersData))
                {
                    var headers = JsonSerializer.Deserialize<Dictionary<string, string>>(headersData);
                    foreach (var item in headers)
                    {
                        if (item.Key.Replace("-", string.Empty)
                            .Equals(ContentTypeHeader, StringComparison.InvariantCultureIgnoreCase))
                            contentType = item.Value;
                        else
                            request.Headers.Add(item.Key, item.Value);
                    }
                }

                // A body is attached only for POST with non-empty data; for other methods neither
                // the data nor the content type is sent.
                if (httpMethod == HttpMethod.Post && !string.IsNullOrEmpty(data))
                {
                    request.Content = new StringContent(data, Encoding.UTF8, contentType);
                }

                // The send task is kept so that the catch block can tell a cancellation of this
                // send from other failures.
                getResponseAsync = client.SendAsync(request);
                using (var response = getResponseAsync.GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                        return null;

                    // The response is copied into a rewound MemoryStream so that the stream
                    // outlives the response and client disposed below; the caller owns it.
                    var stream = new MemoryStream();
                    using (var s = response.Content.ReadAsStreamAsync().Result)
                        s.CopyTo(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
            catch (Exception ex)
            {
                var tcEx = ex.InnerException as TaskCanceledException;

                // Cancellation of the send task or a cancelled WebException is reported as a
                // timeout, and any other error keeps its own message.
                if (tcEx != null && getResponseAsync != null && tcEx.Task == getResponseAsync ||
                    ex.InnerException is WebException innerException && innerException.Status == WebExceptionStatus.RequestCanceled)
                {
                    throw new DataException("Data cannot be read. The operation has timed out", ex);
                }
                
                throw new DataException("Data cannot be read. " + ex.Message, ex);
            }
            finally
            {
                request?.Dispose();
                client.Dispose();
            }
        }
    }
}
