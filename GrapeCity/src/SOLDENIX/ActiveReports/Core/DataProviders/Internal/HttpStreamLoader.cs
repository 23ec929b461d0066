/*
 * Sends one blocking HTTP request described by a JsonDataSource2 and returns the response body as
 * an in-memory stream rewound to the start. GetStream passes the options to SendRequest, which
 * creates an HttpClient for the call and disposes it and the request afterwards. Any exception is
 * rethrown as a DataException, while a non-success status yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Net.Http;
using System.Data;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal static class HttpStreamLoader
	{
		private const int DefaultTimeoutSeconds = 300;
		private const string DefaultContentType = "application/json";
		private const string ContentTypeHeader = "ContentType";
		private const string GetMethod = "GET";

		/// <summary>
		/// The request goes to ProxyUri, not ResourceUrl; an absolute URI is sent as its
		/// AbsoluteUri, a relative one as written.
		/// </summary>
		public static Stream GetStream(JsonDataSource2 options, int timeout = 0)
		{
			return SendRequest(options.ProxyUri.IsAbsoluteUri ? options.ProxyUri.AbsoluteUri : options.ProxyUri.OriginalString, options.Method, options.Headers, options.Data, timeout);
		}

		private static Stream SendRequest(string url, string method = "", string headers = "", string data = "", int timeout = 0)
		{
			HttpRequestMessage request = null;
			HttpClient client = new HttpClient();
			Task<HttpResponseMessage> responseTask = null;
			try
			{
				// A timeout of zero or less falls back to DefaultTimeoutSeconds, so timeout 0
				// gives a 300-second limit.
				client.Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultTimeoutSeconds);
				HttpMethod httpMethod = new HttpMethod(string.IsNullOrEmpty(method) ? GetMethod : method);
				request = new HttpRequestMessage(httpMethod, url);
				string contentType = DefaultContentType;
				if (!string.IsNullOrEmpty(headers))
				{
					Dictionary<string, string> headerValues = JsonSerializer.Deserialize<Dictionary<string, string>>(headers);
					foreach (var header in headerValues)
					{
						// Keys are compared with spaces and hyphens removed, so "Content-Type" or
						// "content type" both match and set the body's media type instead of
						// adding a request header.
						if (header.Key.Replace(" ", "").Replace("-", "").Equals(ContentTypeHeader, StringComparison.InvariantCultureIgnoreCase))
						{
							contentType = header.Value;
						}
						else
						{
							request.Headers.Add(header.Key, header.Value);
						}
					}
				}
				// Only POST gets a body; for other methods Data and any Content-Type value go
				// unused.
				if (httpMethod == HttpMethod.Post && !string.IsNullOrEmpty(data))
				{
					request.Content = new StringContent(data, Encoding.UTF8, contentType);
				}
				responseTask = client.SendAsync(request);
				using (HttpResponseMessage response = responseTask.Result)
				{
					if (!response.IsSuccessStatusCode)
					{
						return null;
					}

					Stream result = new MemoryStream();
					using (Stream stream = response.Content.ReadAsStreamAsync().Result)
					{
						stream.CopyTo(result);
					}

					// Rewinding lets the caller read from the start; the caller owns the returned
					// stream.
					result.Position = 0;
					return result;
				}
			}
			catch (Exception ex)
			{
				TaskCanceledException task = ex.InnerException as TaskCanceledException;
				WebException webException = ex.InnerException as WebException;
				// Result wraps failures, so the inner exception is checked: a cancellation of this
				// send task is how HttpClient reports its Timeout elapsing.
				if ((task != null && responseTask != null && task.Task == responseTask)
					|| (webException != null && webException.Status == WebExceptionStatus.RequestCanceled))
				{
					throw new DataException(Strings.RequestIsTimeouted, ex);
				}
				throw new DataException(Strings.ErrorFromResponse + ex.Message, ex);
			}
			finally
			{
				request?.Dispose();
				client.Dispose();
			}
		}
	}
}
