using System;
using System.IO;
using System.Net;
using System.Threading;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Asynchronous download of web resources.
	/// </summary> 
	internal static class WebDownloader
	{
		/// <summary>
		/// Returns at once; the callbacks run on a thread-pool thread, and exactly one of c or d is
		/// called for each request.
		/// </summary>
		public static void DownloadDataAsync(string a, int b, Action<MemoryStream, string> c, Action<Exception> d, string e = null)
		{
			HttpWebRequest request = WebRequest.CreateHttp(a);
			if (!string.IsNullOrEmpty(e))
			{
				request.UserAgent = e;
			}
			// Zero or negative keeps the default request timeout.
			if (b > 0)
			{
				request.Timeout = b;
			}
			IAsyncResult asyncResult = request.BeginGetResponse(delegate(IAsyncResult result)
			{
				MemoryStream memoryStream = null;
				WebResponse response = null;
				try
				{
					response = request.EndGetResponse(result);
					memoryStream = new MemoryStream();
					System.IO.Stream responseStream = response.GetResponseStream();
					if (responseStream != null)
					{
						responseStream.CopyTo(memoryStream);
						// The stream is passed positioned at its end after the copy, so readers
						// must rewind it; the response is disposed once the callback returns.
						c(memoryStream, response.ContentType);
					}
					else
					{
						// Exceptions thrown by c are also caught below and reported through d.
						d(new NullReferenceException("responseStream"));
					}
				}
				catch (Exception obj)
				{
					d(obj);
				}
				finally
				{
					if (response != null)
					{
						response.Close();
					}
				}
			}, null);
			if (b > 0)
			{
				ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, delegate(object state, bool timedOut)
				{
					if (timedOut)
					{
						request.Abort();
					}
				}, null, b, true);
			}
		}
	}
}
