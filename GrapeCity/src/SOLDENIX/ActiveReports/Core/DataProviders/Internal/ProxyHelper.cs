/*
 * ResourceStreams opens the stream named by a JsonDataSource2's ProxyUri. It reads it either as a
 * local file or through an HTTP request built from the options' method, JSON headers and body,
 * buffering the response in memory. TextReaderHelper adds StringReader extensions that scan
 * forward to a terminator or past whitespace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal static class ResourceStreams
	{
		private const int DefaultTimeoutSeconds = 300;

		private const string DefaultContentType = "application/json";

		private const string ContentTypeHeader = "ContentType";

		private const string GetMethod = "GET";

		public static Stream GetStream(string uri)
		{
			JsonDataSource2 options = new JsonDataSource2(uri);
			// A timeout of 0 makes SendRequest use the 300-second default.
			return GetStream(options, 0);
		}

		public static Stream GetStream(JsonDataSource2 options, int timeout)
		{
			// Returns null when no ProxyUri is set. A non-HTTP URI is read as a file: an absolute
			// file URI uses its local path, another absolute URI its path part, and a relative one
			// its text as written.
			if (options.ProxyUri != null)
			{
				if (!IsHttpUri(options.ProxyUri))
				{
					string path = options.ProxyUri.IsAbsoluteUri ? options.ProxyUri.IsFile ? options.ProxyUri.LocalPath : options.ProxyUri.AbsolutePath : options.ProxyUri.OriginalString;
					return File.OpenRead(path);
				}
				else
				{
					return GetHttpStream(options, timeout);
				}
			}
			return null;
		}

		private static bool IsHttpUri(Uri uri)
		{
			return uri.OriginalString.StartsWith(Uri.UriSchemeHttp) || uri.OriginalString.StartsWith(Uri.UriSchemeHttps);
		}

		public static Stream GetHttpStream(JsonDataSource2 options, int timeout = 0)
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
				// Zero or negative timeouts fall back to DefaultTimeoutSeconds.
				client.Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultTimeoutSeconds);
				HttpMethod httpMethod = new HttpMethod(string.IsNullOrEmpty(method) ? GetMethod : method);
				request = new HttpRequestMessage(httpMethod, url);
				string contentType = DefaultContentType;
				// headers must be a JSON object of string values, e.g. {"Accept":"text/xml"}. A
				// key like "Content-Type" or "content type" normalizes to "ContentType" and sets
				// the body's media type instead, since HttpClient refuses content headers on
				// request.Headers.
				if (!string.IsNullOrEmpty(headers))
				{
					Dictionary<string, string> headerValues = JsonSerializer.Deserialize<Dictionary<string, string>>(headers);
					foreach (var header in headerValues)
					{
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
				// A body is sent only for POST with non-empty data; for other methods data is
				// ignored.
				if (httpMethod == HttpMethod.Post && !string.IsNullOrEmpty(data))
				{
					request.Content = new StringContent(data, Encoding.UTF8, contentType);
				}
				responseTask = client.SendAsync(request);
				// Polls every 100 ms until the send finishes, whether it succeeds, is canceled or
				// faults; the client timeout bounds the wait.
				while (!responseTask.IsCompleted && !responseTask.IsCanceled && !responseTask.IsFaulted)
				{
					Task.Delay(100).Wait();
				}
				MemoryStream memoryStream = new MemoryStream();
				using (HttpResponseMessage response = responseTask.GetAwaiter().GetResult())
				{
					// An unsuccessful status yields null rather than an exception, so callers must
					// check for it.
					if (!response.IsSuccessStatusCode)
					{
						return null;
					}

					using (Stream stream = response.Content.ReadAsStreamAsync().Result)
					{
						stream.CopyTo(memoryStream);
					}
				}

				// The body is copied into memory and rewound so the stream outlives the disposed
				// response and client.
				memoryStream.Position = 0;
				return memoryStream;
			}
			catch (Exception ex)
			{
				// A cancellation of this request's own task, or a canceled WebException, is
				// reported as a timeout; any other failure becomes a DataException with the
				// original message appended.
				TaskCanceledException task = ex.InnerException as TaskCanceledException;
				WebException webException = ex.InnerException as WebException;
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

	/// <summary>
	/// Class providing helper methods for finding first character matching/not matching
	/// the condition.
	/// </summary>
	internal static class TextReaderHelper
	{
		/// <summary>
		/// Returns string of characters from reader up to character matching the condition. To
		/// end of stream.
		/// </summary>
		/// <param name="reader">The string reader.</param>
		/// <param name="terminator">The character to stop at.</param>
		public static string ReadUntil(this StringReader reader, char terminator, bool includeEnd = false)
		{
			StringBuilder result = new StringBuilder();
			// The terminator is left unread unless includeEnd is true: for "abc;def" and ';' the
			// result is "abc" with ';' next, or "abc;" with 'd' next. At end of input the result
			// holds whatever was left, possibly empty.
			while (reader.Peek() >= 0 && reader.Peek() != terminator)
				result.Append((char)reader.Read());
            if (reader.Peek() >= 0 && includeEnd)
                result.Append((char)reader.Read());
			return result.ToString();
		}

		/// <summary>
		/// Returns whitespaces from reader up to non-whitespace character
		/// </summary>
		/// <param name="reader">The string reader.</param>
		public static string SkipWhitespace(this StringReader reader)
		{
			StringBuilder result = new StringBuilder();
			int c;
			// Each whitespace character becomes one space, so "\t\n x" returns three spaces and
			// leaves the reader at 'x'.
			while ((c = reader.Peek()) >= 0 && Char.IsWhiteSpace((char)c))
			{
				reader.Read();
				result.Append(' ');
			}
			return result.ToString();
		}
	}
}
